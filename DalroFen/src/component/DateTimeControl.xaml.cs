/*
 * Combines a calendar for the date with hour and minute number inputs into one DateTime value. A
 * change in the calendar or in either input raises this control's single ValueChange event.
 * SelectedDate builds the value from all three on read and spreads it back across them on write.
 */
using System.Windows.Media;
using System;
using System.Windows.Media.Effects;

namespace DalroFen.component
{
    /// <summary>
    /// Interaktionslogik für DateTimeControl.xaml
    /// </summary>
    public partial class DateTimeControl : System.Windows.Controls.UserControl
    {
        

        public DateTimeControl()
        {
            InitializeComponent();
            if (VALLATECControlManager.RESOURCES != null)
            {
                this.Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }
            // Set before the change handlers are attached, so this initial value raises no
            // ValueChange.
            this.SelectedDate = DateTime.Now;
            this.calendar.SelectedDatesChanged += new EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(OnDateChanged);
            this.hour.ValueChange += new EventHandler<NumberValueChangeEventArgs>(OnDateChanged);
            this.minute.ValueChange += new EventHandler<NumberValueChangeEventArgs>(OnDateChanged);
        }



        private void OnDateChanged(object sender, EventArgs e)
        {
            this.ValueChange?.Invoke(this, EventArgs.Empty);
        }

        public DateTime SelectedDate { 
            get
            {
                DateTime currentDate = (DateTime)this.calendar.SelectedDate;
                // Adds the difference between the input and the date's own hour. For example, a
                // calendar date at 00:00 with hour 9 gives AddHours(9); minutes are handled the
                // same way.
                int hourDiff = this.hour.getValue() - currentDate.Hour;
                currentDate = currentDate.AddHours(hourDiff);
                int minDiff = this.minute.getValue() - currentDate.Minute;
                currentDate = currentDate.AddMinutes(minDiff);
                // Writes the assembled value back through the setter, which resyncs the calendar's
                // display date and both number inputs.
                this.SelectedDate = currentDate;
                return currentDate;
            }
            set
            {
                DateTime dateTime = value;
                this.calendar.DisplayDate = dateTime;
                this.calendar.SelectedDate = dateTime;
                this.hour.setValue(dateTime.Hour);
                this.minute.setValue(dateTime.Minute);
            }
        }

        public void setValue(DateTime value)
        {
            this.SelectedDate = value;
        }

        public DateTime getValue()
        {
            return SelectedDate;
        }

        public event EventHandler ValueChange;


        public Brush CalendarBorderBrush
        {
            get { return calendar.BorderBrush; }
            set { this.calendar.BorderBrush = value; }
        }
    }
}
