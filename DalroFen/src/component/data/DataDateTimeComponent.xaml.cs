/*
 * Wraps a single date-time number box behind the IDataComponent members and adds a label for the
 * input name. Almost every property and method forwards straight to numberBox, so provider
 * binding, visibility handling and value refresh all happen inside that box. The box's ValueChange
 * is re-raised from this control with this control as sender. The box is handed this control as
 * its VisibilityElement.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DalroFen.component.data
{
    public partial class DataDateTimeComponent : UserControl, IDataComponent
    {
        public DataDateTimeComponent()
        {
            InitializeComponent();
            // Merges the shared resource dictionary only when one has been set; with null, the
            // control keeps just its own XAML resources.
            if (VALLATECControlManager.RESOURCES != null)
            {
                Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }

            numberBox.VisibilityElement = this;
            numberBox.ValueChange += OnDateTimeBoxValueChange;
        }
        private void OnDateTimeBoxValueChange(object sender, EventArgs e)
        {
            ValueChange?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The default label text is "Input Name", but WPF does not call OnInputNameChanged for a
        /// default value, so the label keeps its XAML content until the property is actually
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached(
            "InputName",
            typeof(string),
             typeof(DataDateTimeComponent),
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

        /// <summary>
        /// Copies each new dependency property value into the CLR property, which writes it to the
        /// label; the cast assumes the property is only set on this control type.
        /// </summary>
        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((DataDateTimeComponent)source).InputName = (string)e.NewValue;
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
        /// The value is the box's Timestamp as a 64-bit integer, not a DateTime; setValue writes
        /// the same property back.
        /// </summary>
        public Int64 getValue()
        {
            return numberBox.Timestamp;
        }

        public void setValue(Int64 value)
        {
            numberBox.Timestamp = value;
        }

        public Int64 Value
        {
            get { return getValue(); }
            set { setValue(value); }
        }

        /// <summary>
        /// Sets the width of the inner box only, not the labelled control.
        /// </summary>
        public double DateTimeWidth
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
