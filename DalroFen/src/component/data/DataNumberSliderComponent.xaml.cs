/*
 * Links an integer number box with a slider so the user can type, step or drag the same value;
 * unlike the floating variant, it uses integer step sizes. Events from the box move the slider's
 * value and range. Slider moves go back into the box, to the data provider under DataName, and out
 * as ValueChange. A single updating flag separates changes made by code from those made by the
 * user, and every other member simply forwards to numberBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalroFen.component.data
{
    public partial class DataNumberSliderComponent : UserControl, IDataComponent
    {

        /// <summary>
        /// Set only around code-driven changes; while it is true, slider ValueChanged events are
        /// dropped so they cannot feed back into the box.
        /// </summary>
        private bool updating;

        public DataNumberSliderComponent()
        {
            // Slider properties set from XAML during InitializeComponent raise ValueChanged; the
            // flag turns those early events into no-ops.
            updating = true;
            InitializeComponent();
            updating = false;
            numberBox.VisibilityElement = this;
            numberBox.AllValueChange += OnNumberBoxValueChange;
            numberBox.MinValueChange += OnMinimumValueChange;
            numberBox.MaxValueChange += OnMaximumValueChange;
            numberBox.addTooltipElement(slider);
        }

        private void OnNumberBoxValueChange(object sender, NumberBoxEventArgs e)
        {
            // Without the flag, the slider's ValueChanged raised by this assignment would call
            // numberBox.setValue with the same value and store it in the provider a second time.
            updating = true;
            slider.Value = e.Value;
            updating = false;
            ValueChange?.Invoke(this, EventArgs.Empty);
        }

        private void OnMaximumValueChange(object sender, NumberBoxEventArgs e)
        {
            updating = true;
            // Changing Maximum or Minimum can make Slider coerce its Value: with Minimum going
            // from 0 to 20 and Value at 5, it moves to 20. The guard keeps that coerced value from
            // overwriting the box.
            slider.Maximum = e.Value;
            updating = false;
        }

        private void OnMinimumValueChange(object sender, NumberBoxEventArgs e)
        {
            updating = true;
            slider.Minimum = e.Value;
            updating = false;
        }
        private void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!updating)
            {
                // Slider values are double; the cast drops the fraction, so 7.9 becomes 7.
                numberBox.setValue((int)slider.Value);
                // A null or empty DataName means nothing is bound, so the change stays in the box
                // and is only announced through ValueChange.
                if (!string.IsNullOrEmpty(DataName))
                {
                    // Stores the box's value after setValue, not the slider position itself.
                    numberBox.DataProvider.setValue(DataName, getValue());
                }

                ValueChange?.Invoke(this, EventArgs.Empty);
            }
        }

        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached(
            "InputName",
            typeof(string),
            typeof(DataNumberSliderComponent),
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
            ((DataNumberSliderComponent)source).InputName = (string)e.NewValue;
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

        public int getValue()
        {
            return numberBox.getValue();
        }

        public void setValue(int value)
        {
            // Marks the set as code-driven, so any slider movement it causes is not treated as
            // user input.
            updating = true;
            numberBox.setValue(value);
            updating = false;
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

        /// <summary>
        /// Integer counterparts of the double step properties in the floating variant; both are
        /// passed to the box unchanged.
        /// </summary>
        public int SingleStepIncrement
        {
            get { return numberBox.SingleStepIncrement; }
            set { numberBox.SingleStepIncrement = value; }
        }

        public int AutoStepIncrement
        {
            get { return numberBox.AutoStepIncrement; }
            set { numberBox.AutoStepIncrement = value; }
        }

        public int AutoIncrementDelay
        {
            get { return numberBox.AutoIncrementDelay; }
            set { numberBox.AutoIncrementDelay = value; }
        }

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
