/*
 * Binds a floating number box to one named provider value. User edits go through OnValueChange
 * into the provider and then out through this class's own ValueChange; updateValue copies the
 * provider value back into the box. Setting DataName makes the nested handler copy the provider's
 * minimum and maximum for that name into MinValue and MaxValue. The tooltip text is assembled from
 * provider metadata each time the base raises ToolTipSetup.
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
    /// Floating number box bound to a data provider value.
    /// </summary>
    public partial class DataFloatingNumberBox : FloatingNumberBox, IDataComponent
    {
        private DataComponentHandlerImpl<DataFloatingNumberBox> dataHandler;

        public DataFloatingNumberBox() : base()
        {
            // Subscribes to the base event. The ValueChange declared below hides it, so
            // subscribers on this type are told only after the provider write.
            base.ValueChange += OnValueChange;
            if (VALLATECControlManager.RESOURCES != null)
            {
                this.Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }
            // Tooltips here are driven by the base's ToolTipSetup event; addTooltipElement is not
            // called for this box. The setToolTip call seeds placeholder text until the first real
            // build.
            ToolTipSetup += OnToolTipOpening;
            setToolTip(" ", "", "");

            // Created last. DataName and the other forwarding properties read it, so they work
            // only from this point on.
            dataHandler = new DataComponentHandlerImpl<DataFloatingNumberBox>(this);
        }

        public IDataProvider DataProvider { get => dataHandler.DataProvider; }
        public string DataProviderName { get => dataHandler.DataProviderName; set => dataHandler.DataProviderName = value; }
        public string DataName { get => dataHandler.DataName; set => dataHandler.DataName = value; }
        public string VisibilityCondition { get => dataHandler.VisibilityCondition; set => dataHandler.VisibilityCondition = value; }
        public UIElement VisibilityElement { get => dataHandler.VisibilityElement; set => dataHandler.VisibilityElement = value; }

        public void addTooltipElement(FrameworkElement element)
        {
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
                    // The default is looked up under DataName and cast to int before formatting,
                    // like the range bounds, regardless of AlternameResourceName.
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
                    // With Unit "mm", default text d and bounds lo and hi, this gives: default
                    // label, space, d, "mm ", a carriage return, range label, space, lo..hi and
                    // "mm ". With no Unit, both suffixes are empty.
                    String line1 = VALLATECControlManager.getText("TOOLTIP_DEFAULT") + " " + defValueStr + unitText + "\r"
                                    + VALLATECControlManager.getText("TOOLTIP_RANGE") + " " + minValueStr + ".." + maxValueStr + unitText;

                    if (String.IsNullOrEmpty(description)) {
                        description = VALLATECControlManager.getText("TOOLTIP_MISSING");
                    }

                    // Updates the base's tooltip state and also assigns a freshly built tooltip to
                    // the sender.
                    setToolTip(description, title, line1);
                    ((FrameworkElement)sender).ToolTip = UITool.createTooltip(description, title, line1, 220);
                }
                catch (Exception)
                {
                    // Reached when anything above throws, for instance the default-value lookup or
                    // its int cast. Description and title still come from the provider, but the
                    // default and range line is empty.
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
                // The provider value is cast to int before it is handed to setValue.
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
                // Provider first, event second, so listeners see the stored value already updated.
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

        private class DataComponentHandlerImpl<T> : DataComponentHandler<T> where T : DataFloatingNumberBox
        {
            public DataComponentHandlerImpl(T component) : base(component)
            {
            }

            /// <summary>
            /// Override hook of DataComponentHandler. It dereferences DataProvider without a null
            /// check, so a provider must be resolvable here, and both bounds are cast to int.
            /// </summary>
            protected override void OnDataNameSet()
            {
                this.handlingComponent.MinValue = (int)this.DataProvider.getMinValue(this.DataName);
                this.handlingComponent.MaxValue = (int)this.DataProvider.getMaxValue(this.DataName);
            }
        }
    }
}
