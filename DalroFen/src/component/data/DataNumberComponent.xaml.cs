/*
 * Wraps a number box from the markup under a text label. Every data, range, step, unit, width and
 * visibility member passes straight through to that box. The box's own value change is raised
 * again as this control's ValueChange, with the control as sender. InputName is both a plain
 * property that writes the label content and an attached dependency property. The change callback
 * of that dependency property copies each new value into the label.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DalroFen.component.data
{
	/// <summary>
	/// Interaction logic for DataNumberComponent.xaml
	/// </summary>
	public partial class DataNumberComponent : UserControl, IDataComponent
	{
		public DataNumberComponent()
		{
			InitializeComponent();
			// This must come after InitializeComponent, since numberBox exists only from then on.
			// It hands this whole control to the box as its visibility element, so the label can
			// be shown or hidden along with the box.
			numberBox.VisibilityElement = this;
			numberBox.ValueChange += OnNumberBoxValueChange;
		}

		private void OnNumberBoxValueChange(object sender, EventArgs e)
		{
			// Subscribers receive this control as sender and empty args, never the inner box or
			// its event data.
			if (ValueChange != null) {
				ValueChange(this, EventArgs.Empty);
			}
		}

		#region static properties

		/// <summary>
		/// The default "Input Name" alone does not fire OnInputNameChanged, so the label keeps its
		/// markup content until a value is actually set.
		/// </summary>
		public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached("InputName", typeof(string), typeof(DataNumberComponent), new FrameworkPropertyMetadata("Input Name", OnInputNameChanged));

		#endregion

		#region properties

		public string InputName {
			get { return inputName.Content.ToString(); }
			set { inputName.Content = value; }
		}
		#endregion

		#region setter/getter properties

		private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			// The cast assumes the attached property is set on a DataNumberComponent; on any other
			// element it throws InvalidCastException.
			DataNumberComponent component = (DataNumberComponent)source;
			component.InputName = (string)e.NewValue;
		}

		public string DataProviderName
		{
			get { return numberBox.DataProviderName; }
			set { numberBox.DataProviderName = value; }
		}

		public string DataName {
			get { return numberBox.DataName; }
			set { numberBox.DataName = value; }
		}
		
		public string VisibilityCondition {
			get { return numberBox.VisibilityCondition; }
			set { numberBox.VisibilityCondition = value; }
		}

		#endregion

		public void updateValue()
		{
			numberBox.updateValue();
		}

		public void updateVisibility()
		{
			numberBox.updateVisibility();
		}

		public int getValue()
		{
			return numberBox.getValue();
		}

		public void setValue(int value)
		{
			numberBox.setValue(value);
		}

		public int Value
		{
			get { return getValue(); }
			set { setValue(value); }
		}

		public double ConversionFactor
		{
			get { return numberBox.ConversionFactor; }
			set { numberBox.ConversionFactor = value; }
		}

		public int MinValue
		{
			get { return numberBox.MinValue; }
			set { numberBox.MinValue = value; }
		}

		public int MaxValue {
			get { return numberBox.MaxValue; }
			set { numberBox.MaxValue = value; }
		}

		public int DigitCount {
			get { return numberBox.DigitCount; }
			set { numberBox.DigitCount = value; }
		}

		public int SingleStepIncrement {
			get { return numberBox.SingleStepIncrement; }
			set { numberBox.SingleStepIncrement = value; }
		}

		public int AutoStepIncrement {
			get { return numberBox.AutoStepIncrement; }
			set { numberBox.AutoStepIncrement = value; }
		}

		public int AutoIncrementDelay {
			get { return numberBox.AutoIncrementDelay; }
			set { numberBox.AutoIncrementDelay = value; }
		}

		/// <summary>
		/// This maps to the box's Background. The box's separate NumberBackground is reached
		/// through the next property.
		/// </summary>
		public System.Windows.Media.Brush NumberBorder
		{
			get { return numberBox.Background; }
			set { numberBox.Background = value; }
		}

        public System.Windows.Media.Brush NumberBackground
        {
            get { return numberBox.NumberBackground; }
            set { numberBox.NumberBackground = value; }
        }

		public string Unit
		{
			get { return numberBox.Unit; }
			set { numberBox.Unit = value; }
		}

		/// <summary>
		/// This sizes only the number box, not the label or the whole control.
		/// </summary>
		public double EditWidth {
			get { return numberBox.Width; }
			set { numberBox.Width = value; }
		}

		public string AlternameResourceName {
			get { return numberBox.AlternameResourceName; }
			set { numberBox.AlternameResourceName = value; }
		}

		#region functions

		public void setVisible(bool visible)
		{
			numberBox.setVisible(visible);
		}
		#endregion

		#region events

		public event EventHandler ValueChange;

		#endregion
	}
}
