/*
 * Binds an integer number box to one named provider value. User edits are written to the provider
 * in OnValueChange and then re-raised through this class's own ValueChange; updateValue pulls the
 * provider value back into the box. Assigning a DataName lets the nested handler load that name's
 * minimum and maximum from the provider into MinValue and MaxValue. The tooltip is a placeholder
 * until it opens, when it is rebuilt from provider description, name, default and range.
 */
using System;
using System.Windows;
using DalroFen.component.data.provider;
using System.Windows.Controls;
using DalroFen.util;
using DalroFen.component.data.util;

namespace DalroFen.component.data
{
    /// <summary>
    /// Number box bound to a data provider value.
    /// </summary>
    public partial class DataNumberBox : NumberBox, IDataComponent
    {
        private DataComponentHandlerImpl<DataNumberBox> dataHandler;

        public DataNumberBox() : base()
        {
            // Hooks the base event. The ValueChange declared below hides it, so outside listeners
            // on this type are called only after the provider has the new value.
            base.ValueChange += OnValueChange;
            if (VALLATECControlManager.RESOURCES != null)
            {
                this.Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }

            // Uses the ToolTipOpening path on the box itself, unlike the floating box, which uses
            // ToolTipSetup.
            addTooltipElement(this);
            // Must come after everything else, since the forwarding properties read it.
            dataHandler = new DataComponentHandlerImpl<DataNumberBox>(this);
        }

        public IDataProvider DataProvider { get => dataHandler.DataProvider; }
        public string DataProviderName { get => dataHandler.DataProviderName; set => dataHandler.DataProviderName = value; }
        public string DataName { get => dataHandler.DataName; set => dataHandler.DataName = value; }
        public string VisibilityCondition { get => dataHandler.VisibilityCondition; set => dataHandler.VisibilityCondition = value; }
        public UIElement VisibilityElement { get => dataHandler.VisibilityElement; set => dataHandler.VisibilityElement = value; }

        public void addTooltipElement(FrameworkElement element)
        {
            // A non-null placeholder, so WPF raises ToolTipOpening and the real text can be built
            // at that moment.
            element.ToolTip = " ";
            element.ToolTipOpening += OnToolTipOpening;
        }

        private void OnToolTipOpening(object sender, EventArgs e)
        {
            IDataProvider provider = this.dataHandler.DataProvider;
            if (!string.IsNullOrEmpty(this.DataName) && provider != null)
            {
                try
                {
                    String minValueStr = convertToDisplayString(this.MinValue);
                    String maxValueStr = convertToDisplayString(this.MaxValue);
                    // The default is read under DataName even when AlternameResourceName is set;
                    // only the description and title lookups switch names.
                    String defValueStr = convertToDisplayString((int)provider.getDefaultValue(this.dataHandler.DataName));
                    String unitText = "";
                    if (!string.IsNullOrEmpty(Unit))
                    {
                        unitText = Unit + " ";
                    }
                    String dataName = this.dataHandler.DataName;
                    if (!string.IsNullOrEmpty(this.AlternameResourceName)) dataName = AlternameResourceName;

                    String description = provider.getDescription(dataName);
                    String title = provider.getName(dataName);
                    // Two lines separated by "\r". For example, with Unit "kg" the result is
                    // default label, " ", default, "kg ", then range label, " ", min, "..", max,
                    // "kg ". With an empty Unit, no unit text appears.
                    String line1 = VALLATECControlManager.getText("TOOLTIP_DEFAULT") + " " + defValueStr + unitText + "\r"
                                    + VALLATECControlManager.getText("TOOLTIP_RANGE") + " " + minValueStr + ".." + maxValueStr + unitText;

                    if (String.IsNullOrEmpty(description)) {
                        description = VALLATECControlManager.getText("TOOLTIP_MISSING");
                    }

                    setToolTip(description, title, line1);
                    ((FrameworkElement)sender).ToolTip = UITool.createTooltip(description, title, line1, 220);
                }
                catch (Exception)
                {
                    // Fallback for any exception above: the tooltip shows description and title
                    // with an empty third line.
                    String dataName = this.dataHandler.DataName;
                    if (!string.IsNullOrEmpty(this.AlternameResourceName)) dataName = AlternameResourceName;

                    String description = provider.getDescription(dataName);

                    if (String.IsNullOrEmpty(description)) {
                        description = VALLATECControlManager.getText("TOOLTIP_MISSING");
                    }

                    setToolTip(description, provider.getName(dataName), "");
                    ((FrameworkElement)sender).ToolTip = UITool.createTooltip(description, provider.getName(dataName), "", 220);
                }
            }
        }

        public void updateValue()
        {
            if (!string.IsNullOrEmpty(this.DataName) && this.dataHandler.DataProvider != null)
            {
                // Cast to int before setValue, so the provider's value must convert to int.
                this.setValue((int)this.dataHandler.DataProvider.getValue(this.DataName));
            }
        }

        public void updateVisibility()
        {
            setVisible(dataHandler.getVisibilityConditionResult());
        }

        public event EventHandler ValueChange;

        private void OnValueChange(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(this.DataName) && this.dataHandler.DataProvider != null)
            {
                // Writes the box's value to the provider before notifying listeners.
                this.dataHandler.DataProvider.setValue(this.DataName, getValue());
            }
            fireValueChange();
        }

        public void fireValueChange()
        {
            if (ValueChange != null) { ValueChange(this, EventArgs.Empty); }
        }

        public void setVisible(bool visible)
        {
            dataHandler.setVisible(visible);
        }

        public string AlternameResourceName { get; set; }

        private class DataComponentHandlerImpl<T> : DataComponentHandler<T> where T : DataNumberBox
        {
            public DataComponentHandlerImpl(T component) : base(component)
            {
            }

            /// <summary>
            /// Override hook of DataComponentHandler. It reads DataProvider without a null check,
            /// so a provider must be available when it runs. Both bounds are cast to int.
            /// </summary>
            protected override void OnDataNameSet()
            {
                this.handlingComponent.MinValue = (int)this.DataProvider.getMinValue(this.DataName);
                this.handlingComponent.MaxValue = (int)this.DataProvider.getMaxValue(this.DataName);
            }
        }
    }
}
