/*
 * Pairs a label with a DataColorBox and forwards the data binding, colour and visibility members
 * to that box, which does the storage and the dialog. Changes confirmed in the box are raised
 * again as this control's ValueChange.
 */
using System;
using DalroFen.util;
using System.Windows;
using System.Windows.Controls;

namespace DalroFen.component.data
{
	/// <summary>
	/// Interaction logic for DataColorComponent.xaml
	/// </summary>
	public partial class DataColorComponent : UserControl, IDataComponent
	{

        /// <summary>
        /// Raised with this control as sender rather than the inner box.
        /// </summary>
        public event EventHandler ValueChange = null;


        public DataColorComponent()
		{
		    InitializeComponent();

            if (VALLATECControlManager.RESOURCES != null)
            {
                this.Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }

            // Passes this control to the box as its VisibilityElement, so the box's data handler
            // is given the whole control, label included.
            colorBox.VisibilityElement = this;
            colorBox.ValueChange += OnColorBoxValueChange;
        }

        private void OnColorBoxValueChange(Object sender, EventArgs e)
        {
            ValueChange?.Invoke(this, EventArgs.Empty);
        }

        // InputName

        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached(
            "InputName", typeof(string), typeof(DataColorComponent),
            new FrameworkPropertyMetadata("Input Name", new PropertyChangedCallback(OnInputNameChanged)));

        /// <summary>
        /// The setter updates both the label and the box's dialog header; the getter reads the text
        /// back from the label.
        /// </summary>
        public string InputName
        {
            get
            {
                return inputName.Content.ToString();
            }
            set
            {
                inputName.Content = value;
                colorBox.InputName = value;
            }
        }
        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            DataColorComponent container = (DataColorComponent)source;
            // Goes through the InputName setter, so a value set in markup also reaches the box.
            container.InputName = (String)e.NewValue;
        }

        public string DataProviderName
        {
            get { return colorBox.DataProviderName; }
            set { colorBox.DataProviderName = value; }
        }

        public string DataName
        {
            get { return colorBox.DataName; }
            set { colorBox.DataName = value; }
        }

        public string VisibilityCondition
        {
            get { return colorBox.VisibilityCondition; }
            set { colorBox.VisibilityCondition = value; }
        }

        public bool ColorAs32BitValue
        {
            get { return colorBox.ColorAs32BitValue; }
            set { colorBox.ColorAs32BitValue = value; }
        }

        /// <summary>
        /// Reloads the colour from the provider through the box.
        /// </summary>
        public void updateValue()
        {
            colorBox.updateValue();
        }

        public void updateVisibility()
        {
            colorBox.updateVisibility();
        }

        public void setValue(byte red, byte green, byte blue)
        {
            colorBox.setValue(red, green, blue);
        }

        public byte Red
        {
            get => colorBox.Red;
            set => colorBox.Red=value;
        }

        public byte Green
        {
            get => colorBox.Green;
            set => colorBox.Green=value;
        }

        public byte Blue
        {
            get => colorBox.Blue;
            set => colorBox.Blue=value;
        }

        public string AlternameResourceName
        {
            get { return colorBox.AlternameResourceName; }
            set { colorBox.AlternameResourceName = value; }
        }

        public void setVisible(bool visible)
        {
            colorBox.setVisible(visible);
        }
    }
}
