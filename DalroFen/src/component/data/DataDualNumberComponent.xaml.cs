/*
 * Pairs two integer number boxes, numberBox1 and numberBox2, under one caption label. Paired
 * properties ending in 1 and 2 forward binding, range, step, digit, unit and appearance settings
 * straight to the matching box and store nothing here. An edit in either box surfaces as this
 * control's one ValueChange event. updateValue refreshes both boxes from their providers, whereas
 * the visibility condition, its evaluation and setVisible all act through numberBox1 alone.
 * Compared with the floating pair, the step increments here are int and there is no
 * FloatDigitCount.
 */
using DalroFen.component.data.provider;
using DalroFen.component.data.util;
using DalroFen.util;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DalroFen.component.data
{
    /// <summary>
    /// Interaction logic for DataDualNumberComponent.xaml
    /// </summary>
    public partial class DataDualNumberComponent : UserControl, IDataComponent
    {
        /// <summary>
        /// An attached property with default caption "Input Name". Its change callback pushes every
        /// new value into the label.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached(
            "InputName", typeof(string), typeof(DataDualNumberComponent),
            new FrameworkPropertyMetadata("Input Name", OnInputNameChanged)
        );

        public DataDualNumberComponent()
        {
            // Builds inputName, errorIcon, numberBox1 and numberBox2, which the lines below
            // reference, so it has to come first.
            InitializeComponent();

            // Starts with the error icon hidden but still taking its layout space.
            ErrorIconVisible = false;
            // numberBox1 is given this whole control as its visibility element. No such assignment
            // is made for numberBox2, which relies on numberBox1 for visibility.
            this.numberBox1.VisibilityElement = this;
            // One shared handler for both boxes; the sender passed on is this control, not the box
            // that changed.
            this.numberBox1.ValueChange += OnNumberBoxValueChange;
            this.numberBox2.ValueChange += OnNumberBoxValueChange;
        }

        private void OnNumberBoxValueChange(object sender, EventArgs e)
        {
            if (ValueChange != null)
            {
                ValueChange.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reads and writes the label's Content directly, bypassing InputNameProperty's stored
        /// value.
        /// </summary>
        public string InputName
        {
            get
            {
                return this.inputName.Content.ToString();
            }
            set
            {
                this.inputName.Content = value;
            }
        }

        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // The cast requires the owner to be this control type.
            DataDualNumberComponent component = (DataDualNumberComponent)source;
            component.InputName = (string)e.NewValue;
        }

        public string DataProviderName1
        {
            get => this.numberBox1.DataProviderName;
            set => this.numberBox1.DataProviderName = value;
        }

        public string DataName1
        {
            get => this.numberBox1.DataName;
            set => this.numberBox1.DataName = value;
        }

        /// <summary>
        /// A single condition for the pair, kept on numberBox1.
        /// </summary>
        public string VisibilityCondition
        {
            get => this.numberBox1.VisibilityCondition;
            set => this.numberBox1.VisibilityCondition = value;
        }

        /// <summary>
        /// Pulls both values from their providers, numberBox1 first.
        /// </summary>
        public void updateValue()
        {
            this.numberBox1.updateValue();
            this.numberBox2.updateValue();
        }

        /// <summary>
        /// Only numberBox1's condition is evaluated.
        /// </summary>
        public void updateVisibility()
        {
            this.numberBox1.updateVisibility();
        }

        /// <summary>
        /// Passes through the box's int value unchanged; ConversionFactor1 is not applied here.
        /// </summary>
        public int getValue1()
        {
            return this.numberBox1.getValue();
        }

        public void setValue1(int value)
        {
            this.numberBox1.setValue(value);
        }

        public int Value1 { get => getValue1(); set => setValue1(value); }

        public double ConversionFactor1
        {
            get => this.numberBox1.ConversionFactor;
            set => this.numberBox1.ConversionFactor = value;
        }

        public int MinValue1
        {
            get => this.numberBox1.MinValue;
            set => this.numberBox1.MinValue = value;
        }

        public int MaxValue1
        {
            get => this.numberBox1.MaxValue;
            set => this.numberBox1.MaxValue = value;
        }

        public int DigitCount1
        {
            get => this.numberBox1.DigitCount;
            set => this.numberBox1.DigitCount = value;
        }

        /// <summary>
        /// Step increments are int in this variant.
        /// </summary>
        public int SingleStepIncrement1
        {
            get => this.numberBox1.SingleStepIncrement;
            set => this.numberBox1.SingleStepIncrement = value;
        }

        public int AutoStepIncrement1
        {
            get => this.numberBox1.AutoStepIncrement;
            set => this.numberBox1.AutoStepIncrement = value;
        }

        public int AutoIncrementDelay1
        {
            get => this.numberBox1.AutoIncrementDelay;
            set => this.numberBox1.AutoIncrementDelay = value;
        }

        /// <summary>
        /// Maps to numberBox1.Background. NumberBackground1 targets the box's own NumberBackground.
        /// </summary>
        public System.Windows.Media.Brush NumberBorder1
        {
            get => this.numberBox1.Background;
            set => this.numberBox1.Background = value;
        }

        public System.Windows.Media.Brush NumberBackground1
        {
            get => this.numberBox1.NumberBackground;
            set => this.numberBox1.NumberBackground = value;
        }

        public string Unit1
        {
            get => this.numberBox1.Unit;
            set => this.numberBox1.Unit = value;
        }

        /// <summary>
        /// Width of the inner edit box, not of this control.
        /// </summary>
        public double EditWidth1
        {
            get => this.numberBox1.Width;
            set => this.numberBox1.Width = value;
        }

        public string AlternameResourceName1
        {
            get => this.numberBox1.AlternameResourceName;
            set => this.numberBox1.AlternameResourceName = value;
        }

        /// <summary>
        /// Box 2 binds through its own provider name and data name, independent of box 1.
        /// </summary>
        public string DataProviderName2
        {
            get => this.numberBox2.DataProviderName;
            set => this.numberBox2.DataProviderName = value;
        }

        public string DataName2
        {
            get => this.numberBox2.DataName;
            set => this.numberBox2.DataName = value;
        }

        public int getValue2()
        {
            return this.numberBox2.getValue();
        }

        public void setValue2(int value)
        {
            this.numberBox2.setValue(value);
        }

        public int Value2 { get => getValue2(); set => setValue2(value); }

        public double ConversionFactor2
        {
            get => this.numberBox2.ConversionFactor;
            set => this.numberBox2.ConversionFactor = value;
        }

        public int MinValue2
        {
            get => this.numberBox2.MinValue;
            set => this.numberBox2.MinValue = value;
        }

        public int MaxValue2
        {
            get => this.numberBox2.MaxValue;
            set => this.numberBox2.MaxValue = value;
        }

        public int DigitCount2
        {
            get => this.numberBox2.DigitCount;
            set => this.numberBox2.DigitCount = value;
        }

        public int SingleStepIncrement2
        {
            get => this.numberBox2.SingleStepIncrement;
            set => this.numberBox2.SingleStepIncrement = value;
        }

        public int AutoStepIncrement2
        {
            get => this.numberBox2.AutoStepIncrement;
            set => this.numberBox2.AutoStepIncrement = value;
        }

        public int AutoIncrementDelay2
        {
            get => this.numberBox2.AutoIncrementDelay;
            set => this.numberBox2.AutoIncrementDelay = value;
        }

        public System.Windows.Media.Brush NumberBorder2
        {
            get => this.numberBox2.Background;
            set => this.numberBox2.Background = value;
        }

        public System.Windows.Media.Brush NumberBackground2
        {
            get => this.numberBox2.NumberBackground;
            set => this.numberBox2.NumberBackground = value;
        }

        public string Unit2
        {
            get => this.numberBox2.Unit;
            set => this.numberBox2.Unit = value;
        }

        public double EditWidth2
        {
            get => this.numberBox2.Width;
            set => this.numberBox2.Width = value;
        }

        public string AlternameResourceName2
        {
            get => this.numberBox2.AlternameResourceName;
            set => this.numberBox2.AlternameResourceName = value;
        }

        /// <summary>
        /// Switches only numberBox1.
        /// </summary>
        public void setVisible(bool visible)
        {
            this.numberBox1.setVisible(visible);
        }

        /// <summary>
        /// Hidden, not Collapsed, when false, so the layout does not shift when the icon is shown.
        /// </summary>
        public bool ErrorIconVisible
        {
            get => this.errorIcon.Visibility == Visibility.Visible;
            set => this.errorIcon.Visibility = value ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Overwrites the icon's tooltip with the supplied object.
        /// </summary>
        public void setErrorIconTooltip(ToolTip tt)
        {
            this.errorIcon.ToolTip = tt;
        }

        /// <summary>
        /// Stored only here; neither box reads these values.
        /// </summary>
        public string DataProviderName { get; set; }
        public string DataName { get; set; }

        /// <summary>
        /// Raised for an edit in either box, always with EventArgs.Empty.
        /// </summary>
        public event EventHandler ValueChange;
    }
}
