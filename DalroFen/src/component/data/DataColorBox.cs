/*
 * Shows a colour swatch bound to a data provider value and lets the user change it in a modal
 * ColorSelectWindow. With ColorAs32BitValue set, the colour is stored as one packed number under
 * DataName; otherwise it is stored as three values under DataName with .red, .green and .blue
 * appended. OnColorPopup writes the colour, and updateValue reads it back into the red, green and
 * blue fields that updateColor paints. The nested handler calls updateValue when the provider
 * reports a change to any of those keys, and it also recomputes visibility. Tooltip text is built
 * only when the tooltip is about to open, from the provider's description, name and default value.
 */
using System;
using DalroFen.component.data.provider;
using DalroFen.component.data.util;
using DalroFen.dialog;
using DalroFen.util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace DalroFen.component.data
{
    public class DataColorBox : Border, IDataComponent
    {
        /// <summary>
        /// Holds the provider link, data name and visibility settings that the properties below
        /// forward to.
        /// </summary>
        private DataColorBox.DataComponentHandlerImpl<DataColorBox>
            dataHandler;


        /// <summary>
        /// Raised after a colour is confirmed in the dialog, not by setValue or the channel
        /// setters.
        /// </summary>
        public event EventHandler ValueChange = null;

        public DataColorBox()
        {

            // Shared resources are merged only when they exist.
            if (VALLATECControlManager.RESOURCES != null)
            {
                this.Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }

            CornerRadius = new CornerRadius(4);
            Width = 25;
            Height = 25;
            BorderThickness = new Thickness(2);
            BorderBrush = Brushes.DarkGray;
            Background = Brushes.Black;

            addTooltipElement(this);

            // Replaces the dependency property default "Input Name"; the popup uses this text as
            // its header.
            InputName = "Color Selection";
            MouseDown += new MouseButtonEventHandler(OnColorPopup);

            // The handler is created last, after the swatch and its event wiring are set up.
            dataHandler = new DataComponentHandlerImpl<DataColorBox>(this);
        }

        /// <summary>
        /// When true, the colour is one value 0xRRGGBB under DataName; when false, it is three
        /// separate keys.
        /// </summary>
        public bool ColorAs32BitValue
        {
            get;
            set;
        }


        // InputName

        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached(
            "InputName", typeof(string), typeof(DataColorBox),
            new FrameworkPropertyMetadata("Input Name", new PropertyChangedCallback(OnInputNameChanged)));

        public string InputName { get; set; }
        /// <summary>
        /// Copies the dependency property's new value into the plain property that the popup header
        /// reads.
        /// </summary>
        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            DataColorBox container = (DataColorBox)source;
            container.InputName = (String)e.NewValue;
        }

        public IDataProvider DataProvider
        {
            get => dataHandler.DataProvider;
        }

        public string DataProviderName
        {
            get { return dataHandler.DataProviderName; }
            set { dataHandler.DataProviderName = value; }
        }

        public string DataName
        {
            get { return dataHandler.DataName; }
            set { dataHandler.DataName = value; }
        }

        public string VisibilityCondition
        {
            get { return dataHandler.VisibilityCondition; }
            set { dataHandler.VisibilityCondition = value; }
        }

        public UIElement VisibilityElement
        {
            get { return dataHandler.VisibilityElement; }
            set { dataHandler.VisibilityElement = value; }
        }



        public void addTooltipElement(FrameworkElement element)
        {
            // A non-null placeholder lets the tooltip open and raise ToolTipOpening, where the
            // real tooltip replaces it.
            element.ToolTip = " ";
            element.ToolTipOpening += OnToolTipOpening;
        }

        void OnToolTipOpening(object sender, EventArgs e)
        {
            IDataProvider provider = dataHandler.DataProvider;
            // Without a DataName or a provider the placeholder tooltip stays.
            if (!String.IsNullOrEmpty(DataName) && provider != null)
            {
                try
                {
                    string defaultValue = "";
                    if (ColorAs32BitValue)
                    {
                        // Unpacks the default as 0xRRGGBB: 16744448 (0xFF8000) gives the text
                        // "255, 128, 0".
                        long value = provider.getDefaultValue(dataHandler.DataName);
                        byte red = (byte)((value >> 16) & 0xff);
                        byte green = (byte)((value >> 8) & 0xff);
                        byte blue = (byte)(value & 0xff);
                        defaultValue = red.ToString() + ", " + green.ToString() + ", " + blue.ToString();
                    }
                    else
                    {
                        defaultValue = provider.getDefaultValue(dataHandler.DataName + ".red").ToString() + ", " +
                            provider.getDefaultValue(dataHandler.DataName + ".green").ToString() + ", " +
                            provider.getDefaultValue(dataHandler.DataName + ".blue").ToString();
                    }

                    string name = dataHandler.DataName;
                    // AlternameResourceName affects only the description and label lookups;
                    // default values are still read under DataName.
                    if (!string.IsNullOrEmpty(AlternameResourceName))
                    {
                        name = AlternameResourceName;
                    }
                    string description = provider.getDescription(name);
                    string label = provider.getName(name);
                    string defaultText = VALLATECControlManager.getText("TOOLTIP_DEFAULT") + " " + defaultValue;

                    // An empty description is replaced by the TOOLTIP_MISSING text.
                    if(String.IsNullOrEmpty(description))
                    {
                        description = VALLATECControlManager.getText("TOOLTIP_MISSING");
                    }
                    ((FrameworkElement)sender).ToolTip = UITool.createTooltip(description, label, defaultText, 220);
                } 
                catch(Exception)
                {
                    // Any exception while building the full tooltip falls back to description and
                    // label with no default text.
                    string name = dataHandler.DataName;
                    if (!string.IsNullOrEmpty(AlternameResourceName))
                    {
                        name = AlternameResourceName;
                    }
                    string description = provider.getDescription(name);

                    if (String.IsNullOrEmpty(description))
                    {
                        description = VALLATECControlManager.getText("TOOLTIP_MISSING");
                    }
                    ((FrameworkElement)sender).ToolTip = UITool.createTooltip(description, provider.getName(name), "", 220);
                }
            }
        }

        ///////////////////////////
        //
        // Color Selection
        //
        ////////////////////////////////////////////////////////////////////////////////

        private void OnColorPopup(Object sender, EventArgs e)
        {
            ColorSelectWindow colorSelector = new ColorSelectWindow();
            colorSelector.Header = InputName;
            colorSelector.Owner = Window.GetWindow(this);
            // The dialog starts from the colour currently shown.
            colorSelector.setColor(red, green, blue);
            colorSelector.ShowDialog();
            if (colorSelector.WasOk)
            {
                // These locals shadow the fields, and setValue copies them into the fields.
                byte red, green, blue;
                colorSelector.getColor(out red, out green, out blue);
                setValue(red, green, blue);
                if (DataName != null && DataName != "")
                {
                    if (!String.IsNullOrEmpty(DataName) && dataHandler.DataProvider != null)
                    {
                        if (ColorAs32BitValue)
                        {
                            // Packs as 0xRRGGBB: red 255, green 128, blue 0 give 16711680 + 32768
                            // + 0 = 16744448.
                            long value = (((long)red) << 16) + (((long)green) << 8) + blue;
                            dataHandler.DataProvider.setValue(DataName, value);
                        }
                        else
                        {
                            dataHandler.DataProvider.setValue(DataName + ".red", red);
                            dataHandler.DataProvider.setValue(DataName + ".green", green);
                            dataHandler.DataProvider.setValue(DataName + ".blue", blue);
                        }
                    }
                }
                // Fires after any confirmed choice, even when nothing was written to a provider.
                fireValueChange();
            }
        }

        // Color

        private byte red = 0;
        private byte green = 0;
        private byte blue = 0;

        /// <summary>
        /// Updates the swatch only; it neither writes to the provider nor raises ValueChange.
        /// </summary>
        public void setValue(byte red, byte green, byte blue)
        {
            this.red = red;
            this.green = green;
            this.blue = blue;
            updateColor();
        }


        private void updateColor()
        {
           this.Background = new SolidColorBrush(Color.FromRgb(red, green, blue));
        }

        /// <summary>
        /// Like setValue for one channel, so no provider write and no event.
        /// </summary>
        public byte Red
        {
            get => red;
            set
            {
                red = value;
                updateColor();
            }
        }

        public byte Green
        {
            get => green;
            set
            {
                green = value;
                updateColor();
            }
        }

        public byte Blue
        {
            get => blue;
            set
            {
                blue = value;
                updateColor();
            }
        }

        /// <summary>
        /// Does nothing without a DataName or a provider.
        /// </summary>
        public void updateValue()
        {
            if (!String.IsNullOrEmpty(DataName) && dataHandler.DataProvider != null)
            {
                if (ColorAs32BitValue)
                {
                    long value = dataHandler.DataProvider.getValue(DataName);
                    byte red = (byte)((value >> 16) & 0xff);
                    byte green = (byte)((value >> 8) & 0xff);
                    byte blue = (byte)(value & 0xff);
                    setValue(red, green, blue);
                }
                else
                {
                    // Each cast keeps only the low 8 bits in the default unchecked context, so a
                    // stored 300 shows as 44.
                    byte valueRed = (byte)dataHandler.DataProvider.getValue(DataName + ".red");
                    byte valueGreen = (byte)dataHandler.DataProvider.getValue(DataName + ".green");
                    byte valueBlue = (byte)dataHandler.DataProvider.getValue(DataName + ".blue");
                    setValue(valueRed, valueGreen, valueBlue);
                }
            }
        }

        // visibility

        public void updateVisibility()
        {
            // Asks the handler for the current condition result and applies it.
            setVisible(dataHandler.getVisibilityConditionResult());
        }


        //////////////////////////////
        // communication with controller
        //
        ////////////////////////////////////////////////////////////////////////////////


        public void fireValueChange()
        {
            if (ValueChange != null)
            {
                ValueChange(this, EventArgs.Empty);
            }
        }



        public void setVisible(bool visible)
        {
            dataHandler.setVisible(visible);
        }







        /// <summary>
        /// Alternative key used only for the tooltip's description and label lookups.
        /// </summary>
        public string AlternameResourceName
        {
            get;
            set;
        }

        /// <summary>
        /// Provider-change handling for the box, using the base class's dataName, visibility
        /// calculation and owning component.
        /// </summary>
        private class DataComponentHandlerImpl<T> : DataComponentHandler<T> where T : DataColorBox
        {

            public DataComponentHandlerImpl(T component) : base(component)
            {
            }

            protected override void OnDataValueChanged(object sender, ValueChangeEventArgs e)
            {
                // Test if changed value is used by content value: the packed value itself, or
                // one of its three parts
                if (e.needUpdate(dataName) ||
                        e.needUpdate(dataName + ".red") ||
                        e.needUpdate(dataName + ".green") ||
                        e.needUpdate(dataName + ".blue")
                    ) {
                    // A change to the packed key or to any one channel reloads all three channels.
                    handlingComponent.updateValue();
                }
                // Only do the visibility condition, if it is relevant
                if (visibilityConditionCalculation.needUpdate(e.ChangedKey))
                {
                    // Visibility is recomputed only when the changed key affects the condition.
                    setVisible(getVisibilityConditionResult());
                }
            }

        }

    }
}
