/*
 * Shows two numeric boxes, numberBox1 and numberBox2, under one label. Each box's binding, range,
 * step, digit and appearance settings are exposed as paired properties ending in 1 and 2,
 * forwarded straight to the matching box with no state kept here. A value change in either box is
 * re-raised as this control's single ValueChange. Loading from the provider refreshes both boxes,
 * but the visibility condition and visibility switching go only through numberBox1. This variant
 * adds FloatDigitCount and takes its step increments as double.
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
    /// Interaction logic for DataDualFloatingNumberComponent.xaml
    /// </summary>
    public partial class DataDualFloatingNumberComponent : UserControl, IDataComponent
    {
        /// <summary>
        /// Registered as attached, with default text "Input Name". The change callback copies each
        /// new value onto the inputName label, so the caption follows the property.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached(
            "InputName", typeof(string), typeof(DataDualFloatingNumberComponent),
            new FrameworkPropertyMetadata("Input Name", OnInputNameChanged)
        );

        public DataDualFloatingNumberComponent()
        {
            // Must run first, because it creates inputName, errorIcon and both boxes that the
            // following lines touch.
            InitializeComponent();

            // The error icon starts hidden; see ErrorIconVisible for how it keeps its layout
            // space.
            ErrorIconVisible = false;
            // Points numberBox1's visibility element at this control instead of at the box itself.
            // VisibilityCondition, updateVisibility and setVisible all go through numberBox1, so
            // numberBox2 gets no visibility element or condition of its own.
            this.numberBox1.VisibilityElement = this;
            // Both boxes feed one handler, so listeners receive this control as sender and cannot
            // tell which box changed. They read Value1 and Value2 to find out.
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
        /// The CLR getter and setter work directly on the label's Content, not on
        /// InputNameProperty's stored value.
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
            // Assumes the property's owner is this control type; the cast fails on any other
            // element.
            DataDualFloatingNumberComponent component = (DataDualFloatingNumberComponent)source;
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
        /// Only one condition exists for the pair, and it is stored on numberBox1.
        /// </summary>
        public string VisibilityCondition
        {
            get => this.numberBox1.VisibilityCondition;
            set => this.numberBox1.VisibilityCondition = value;
        }

        /// <summary>
        /// Refreshes both boxes from their own providers and data names, box 1 first.
        /// </summary>
        public void updateValue()
        {
            this.numberBox1.updateValue();
            this.numberBox2.updateValue();
        }

        /// <summary>
        /// Evaluates only numberBox1's condition, matching setVisible below.
        /// </summary>
        public void updateVisibility()
        {
            this.numberBox1.updateVisibility();
        }

        /// <summary>
        /// Values pass as int through the box's getValue and setValue. This class applies neither
        /// ConversionFactor1 nor FloatDigitCount1 itself.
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

        public int FloatDigitCount1
        {
            get => this.numberBox1.FloatDigitCount;
            set => this.numberBox1.FloatDigitCount = value;
        }

        public double SingleStepIncrement1
        {
            get => this.numberBox1.SingleStepIncrement;
            set => this.numberBox1.SingleStepIncrement = value;
        }

        public double AutoStepIncrement1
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
        /// Maps to numberBox1.Background. NumberBackground1 is the box's separate NumberBackground
        /// property.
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
        /// Sets the inner box's Width, not the width of this control.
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
        /// Box 2 has its own provider name and data name, so the two values can come from different
        /// providers.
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

        public int FloatDigitCount2
        {
            get => this.numberBox2.FloatDigitCount;
            set => this.numberBox2.FloatDigitCount = value;
        }

        public double SingleStepIncrement2
        {
            get => this.numberBox2.SingleStepIncrement;
            set => this.numberBox2.SingleStepIncrement = value;
        }

        public double AutoStepIncrement2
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
        /// Only numberBox1 is switched; numberBox2 receives no visibility call here.
        /// </summary>
        public void setVisible(bool visible)
        {
            this.numberBox1.setVisible(visible);
        }

        /// <summary>
        /// Uses Hidden rather than Collapsed when false, so the icon keeps its layout space and the
        /// row does not shift when the icon appears.
        /// </summary>
        public bool ErrorIconVisible
        {
            get => this.errorIcon.Visibility == Visibility.Visible;
            set => this.errorIcon.Visibility = value ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Replaces the icon's tooltip outright; the caller supplies the whole ToolTip object.
        /// </summary>
        public void setErrorIconTooltip(ToolTip tt)
        {
            this.errorIcon.ToolTip = tt;
        }

        /// <summary>
        /// Plain stored values that are not forwarded to either box. Each box binds through
        /// DataProviderName1/2 and DataName1/2 instead.
        /// </summary>
        public string DataProviderName { get; set; }
        public string DataName { get; set; }

        /// <summary>
        /// Raised by OnNumberBoxValueChange for either box, always with EventArgs.Empty.
        /// </summary>
        public event EventHandler ValueChange;
    }
}
