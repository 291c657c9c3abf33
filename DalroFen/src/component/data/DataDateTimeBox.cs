/*
 * Binds a date/time input to one named value of a data provider. User edits write Timestamp into
 * the provider and are then re-raised through this class's own ValueChange; updateValue copies the
 * provider's value back into Timestamp. The provider name, data name, visibility condition and
 * visibility element are kept in a nested DataComponentHandler subclass, and the forwarding
 * properties read from it. The tooltip starts as a placeholder and is rebuilt from provider
 * metadata each time it opens.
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
    /// Date/Time input box.
    /// </summary>
    public partial class DataDateTimeBox : DateTimeBox, IDataComponent
    {
        /// <summary>
        /// Holds the binding state. Every forwarding property and handler below reads through it,
        /// so it must exist before any of them runs.
        /// </summary>
        private DataComponentHandlerImpl<DataDateTimeBox> dataHandler;

        public DataDateTimeBox()
        {
            // Subscribes to the base class's event. The ValueChange declared below hides that
            // event, so subscribers on this type hear of an edit only after OnValueChange has
            // written it to the provider.
            base.ValueChange += OnValueChange;
            if (VALLATECControlManager.RESOURCES != null)
            {
                this.Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }

            addTooltipElement(this);
            // Created last, after the event and tooltip hookups. DataName, DataProvider and the
            // other forwarding properties dereference it, so they work only once this line has
            // run.
            dataHandler = new DataComponentHandlerImpl<DataDateTimeBox>(this);
        }

        public IDataProvider DataProvider { get => dataHandler.DataProvider; }
        public string DataProviderName { get => dataHandler.DataProviderName; set => dataHandler.DataProviderName = value; }
        public string DataName { get => dataHandler.DataName; set => dataHandler.DataName = value; }
        public string VisibilityCondition { get => dataHandler.VisibilityCondition; set => dataHandler.VisibilityCondition = value; }
        public UIElement VisibilityElement { get => dataHandler.VisibilityElement; set => dataHandler.VisibilityElement = value; }

        public void addTooltipElement(FrameworkElement element)
        {
            // A non-null placeholder, which WPF needs before it raises ToolTipOpening. The real
            // content is built in OnToolTipOpening just before the tooltip shows.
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
                    // The default value is always looked up under DataName, while description and
                    // title below use AlternameResourceName when it is set. For example, DataName
                    // "A" with AlternameResourceName "B" shows A's default under B's description
                    // and title.
                    String defValueStr = convertToDisplayString(provider.getDefaultValue(this.dataHandler.DataName));
                    String dataName = this.dataHandler.DataName;
                    if (!string.IsNullOrEmpty(this.AlternameResourceName)) dataName = AlternameResourceName;

                    String description = provider.getDescription(dataName);
                    String title = provider.getName(dataName);
                    String line1 = VALLATECControlManager.getText("TOOLTIP_DEFAULT") + " " + defValueStr;

                    if (String.IsNullOrEmpty(description)) {
                        description = VALLATECControlManager.getText("TOOLTIP_MISSING");
                    }
                    ((FrameworkElement)sender).ToolTip = UITool.createTooltip(description, title, line1, 220);
                }
                catch (Exception)
                {
                    // Reached when anything in the try throws, such as the default-value lookup or
                    // its conversion. The tooltip keeps the description and title but has an empty
                    // third line.
                    String dataName = this.dataHandler.DataName;
                    if (!string.IsNullOrEmpty(this.AlternameResourceName)) dataName = AlternameResourceName;

                    String description = provider.getDescription(dataName);
                    if (String.IsNullOrEmpty(description)) {
                        description = VALLATECControlManager.getText("TOOLTIP_MISSING");
                    }

                    ((FrameworkElement)sender).ToolTip = UITool.createTooltip(description, provider.getName(dataName), "", 220);
                }
            }
        }

        public void updateValue()
        {
            if (!string.IsNullOrEmpty(this.DataName) && this.dataHandler.DataProvider != null)
            {
                // Pull direction, the counterpart of OnValueChange. It does nothing until both
                // DataName and a resolved provider exist.
                this.Timestamp = this.dataHandler.DataProvider.getValue(this.DataName);
            }
        }

        public void updateVisibility()
        {
            setVisible(dataHandler.getVisibilityConditionResult());
        }

        public event EventHandler ValueChange;

        /// <summary>
        /// Write-back path for user edits. The provider is updated first and listeners are notified
        /// after, so a handler can read the new value from the provider. Without a DataName or
        /// provider the event still fires; only the write is skipped.
        /// </summary>
        private void OnValueChange(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(this.DataName) && this.dataHandler.DataProvider != null)
            {
                this.dataHandler.DataProvider.setValue(this.DataName, Timestamp);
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

        private class DataComponentHandlerImpl<T> : DataComponentHandler<T> where T : DataDateTimeBox
        {
            public DataComponentHandlerImpl(T component) : base(component)
            {
            }
        }
    }
}
