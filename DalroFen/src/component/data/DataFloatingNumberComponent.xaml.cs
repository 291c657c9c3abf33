/*
 * Labels and wraps one floating-point number box so it can serve as an IDataComponent. Apart from
 * the label text, every member passes straight through to numberBox: data provider and name,
 * visibility condition, range, digit counts, step sizes, brushes, unit and width. Changes in the
 * box are re-raised as this control's ValueChange with this control as sender, and the box is
 * handed this control as its VisibilityElement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalroFen.component.data
{
    
    public partial class DataFloatingNumberComponent : UserControl, IDataComponent
    {

        public DataFloatingNumberComponent()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates numberBox and the label from XAML;
            // before that call both fields are null.
            numberBox.VisibilityElement = this;
            numberBox.ValueChange += OnNumberBoxValueChange;
        }

        private void OnNumberBoxValueChange(object sender, EventArgs e)
        {
            // The sender is replaced with this control, so listeners see the labelled component
            // rather than the inner box; the args carry no value, so handlers read Value
            // themselves.
            ValueChange?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The default "Input Name" is never pushed to the label, because WPF does not invoke the
        /// change callback for a default value.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached(
            "InputName",
            typeof(string),
            typeof(DataFloatingNumberComponent),
            new FrameworkPropertyMetadata("Input Name", OnInputNameChanged)
        );

        public string InputName
        {
            get
            {
                return inputName.Content.ToString();
            }
            set
            {
                inputName.Content = value;
            }
        }

        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((DataFloatingNumberComponent)source).InputName = (string)e.NewValue;
        }

        public string DataProviderName
        {
            get
            {
                return numberBox.DataProviderName;
            }
            set
            {
                numberBox.DataProviderName = value;
            }
        }

        public string DataName
        {
            get
            {
                return numberBox.DataName;
            }
            set
            {
                numberBox.DataName = value;
            }
        }

        public string VisibilityCondition
        {
            get
            {
                return numberBox.VisibilityCondition;
            }
            set
            {
                numberBox.VisibilityCondition = value;
            }
        }

        public void updateValue()
        {
            numberBox.updateValue();
        }

        public void updateVisibility()
        {
            numberBox.updateVisibility();
        }

        /// <summary>
        /// Values are exchanged as int even though the step sizes are double; numberBox decides how
        /// that int relates to the displayed decimal through FloatDigitCount and ConversionFactor.
        /// </summary>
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
        /// <summary>
        /// Passed through unchanged; this control applies no conversion of its own.
        /// </summary>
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

        public int MaxValue
        {
            get { return numberBox.MaxValue; }
            set { numberBox.MaxValue = value; }
        }

        public int DigitCount
        {
            get { return numberBox.DigitCount; }
            set { numberBox.DigitCount = value; }
        }

        public int FloatDigitCount
        {
            get { return numberBox.FloatDigitCount; }
            set { numberBox.FloatDigitCount = value; }
        }

        public double SingleStepIncrement
        {
            get { return numberBox.SingleStepIncrement; }
            set { numberBox.SingleStepIncrement = value; }
        }

        public double AutoStepIncrement
        {
            get { return numberBox.AutoStepIncrement; }
            set { numberBox.AutoStepIncrement = value; }
        }

        public int AutoIncrementDelay
        {
            get { return numberBox.AutoIncrementDelay; }
            set { numberBox.AutoIncrementDelay = value; }
        }

        /// <summary>
        /// Maps to the box's Background brush, while NumberBackground below maps to the box's
        /// separate NumberBackground property.
        /// </summary>
        public Brush NumberBorder
        {
            get { return numberBox.Background; }
            set { numberBox.Background = value; }
        }

        public Brush NumberBackground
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
        /// Sets the width of the number box only; the label and the control itself keep their own
        /// layout width.
        /// </summary>
        public double EditWidth
        {
            get { return numberBox.Width; }
            set { numberBox.Width = value; }
        }

        public string AlternameResourceName
        {
            get { return numberBox.AlternameResourceName; }
            set { numberBox.AlternameResourceName = value; }
        }

        public void setVisible(bool visible)
        {
            numberBox.setVisible(visible);
        }

        public event EventHandler ValueChange;

    }
}
