/*
 * A date-time field with a drop-down button. The button toggles a Popup that holds a
 * DateTimeBoxPopup, which is built on first use. The box keeps its value in selectedDate and
 * copies it into the popup's dateControl when the popup opens. When the popup closes it reads the
 * value back, refreshes the label and raises ValueChange only if the value differs. The flags
 * dropButtonPressed and supressOpenDropDown keep a click on the button from reopening the popup
 * that the same click just closed.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace DalroFen.component
{
    /// <summary>
    /// Interaktionslogik für DateTimeBox.xaml
    /// </summary>
    public partial class DateTimeBox : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Created by the first mouse-up on the drop button and null until then. The popup handlers
        /// use it freely, because the popup can only open after it exists.
        /// </summary>
        private DateTimeBoxPopup datetimeControl;
        private DateTime selectedDate = DateTime.Now;

        /// <summary>
        /// Set on mouse-down over the button and cleared when the popup opens or closes.
        /// OnPopupClosed copies a still-set value into supressOpenDropDown.
        /// </summary>
        private bool dropButtonPressed = false;
        private bool supressOpenDropDown = false;


        public DateTimeBox()
        {
            InitializeComponent();
            this.dropdown.MouseEnter += this.OnDropMouseEnter;
            this.dropdown.MouseLeave += this.OnDropMouseLeave;
            this.dropdown.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.OnDropMouseUp);
            this.dropdown.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnDropMouseDown);
			// The popup stays open while it is being shown. OnPopupOpened or the popup's
			// MouseEnter handler switch this off later, so an outside click closes it from then
			// on.
			this.popup.StaysOpen = true;
			this.popup.Opened += this.OnPopupOpened;
			this.popup.Closed += this.OnPopupClosed;
			this.IsEnabledChanged += this.OnIsEnabledChanged;
		}

		/// <summary>
		/// shows the drop-down image matching the enabled state
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
			this.down.Source = (System.Windows.Media.ImageSource)this.FindResource(this.IsEnabled ? "selector_down" : "selector_down_disabled");
		}

        private void OnDropMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            dropButtonPressed = true;
        }

        private void OnPopupOpened(object sender, EventArgs e)
        {
            dropButtonPressed = false;
            datetimeControl.dateControl.SelectedDate = selectedDate;

            // Deferred to ApplicationIdle priority, so StaysOpen only turns false after the
            // dispatcher has finished its pending higher-priority work.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)(() =>
            {
                popup.StaysOpen = false;
            }));
        }

        private void OnPopupClosed(object sender, EventArgs e)
        {
            // If the button was pressed when the popup closed, OnDropMouseUp swallows the matching
            // mouse-up instead of reopening the popup.
            supressOpenDropDown = dropButtonPressed;
            dropButtonPressed = false;
            // Snapshot of the old value, so ValueChange fires only on a real change. Closing
            // through Cancel reads the popup's date back just the same.
            DateTime valueBefore = new DateTime(selectedDate.Ticks);
            selectedDate = datetimeControl.dateControl.SelectedDate;
            // Goes through the property setter so the label text is refreshed.
            this.SelectedDate = this.selectedDate;
            if (this.selectedDate != valueBefore)
            {
                this.ValueChange?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// on click of a Cancel Button the Popup will be closed
        /// 
        /// used for PopUp-Element DateTimeBoxPopup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDropCancel(object sender, System.Windows.RoutedEventArgs e)
        {
            popup.IsOpen = false;
        }

        /// <summary>
        /// Open the Popup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDropMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // One-shot flag: it is cleared here, so only the first mouse-up after such a close is
            // ignored.
            if (supressOpenDropDown)
            {
                supressOpenDropDown = false;
                return;
            }

            
            //create the Popup Element if it doesnt already exist
            if(datetimeControl == null)
            {
                datetimeControl = new DateTimeBoxPopup();
                datetimeControl.btnCancel.Click += this.OnDropCancel;
                popup.Child = datetimeControl;
                //close popup on an outside click once the mouse has entered it
                popup.MouseEnter += delegate (object snd, System.Windows.Input.MouseEventArgs args) { this.popup.StaysOpen = false; };
            }

            // Reset to true before every toggle, so an opening popup does not close on the click
            // that opened it.
            popup.StaysOpen = true;
            popup.IsOpen = !popup.IsOpen;
        }


        private void OnDropMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            downBackground.Fill = new SolidColorBrush(Color.FromRgb(0xB0,0xD4,0xF3));
        }

        private void OnDropMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            downBackground.Fill = new SolidColorBrush(Color.FromRgb(0xD9, 0xDA, 0xDA));
        }

        public event EventHandler ValueChange;

        public DateTime SelectedDate { get { return selectedDate; } 
            set {
                selectedDate = value;
                this.datetext.Content = convertToDisplayString(selectedDate);
            } 
        }

        /// <summary>
        /// the selected date as number in the form yyyyMMddHHmm00
        /// </summary>
        public long Timestamp
        {
            // The format gives 14 digits: 4 for the year, then 2 each for month, day, hour and
            // minute, then a fixed 00. Seconds are therefore dropped, and the digits parse as one
            // decimal long.
            get => Convert.ToInt64(selectedDate.ToString("yyyyMMddHHmm00"));
            set
            {
                SelectedDate = convertToDateTime(value);
            }
        }

        public DateTime convertToDateTime(long number)
        {
            // Zero-padded to 14 digits so the fixed offsets hold. Digits 0-3 give the year, 4-5
            // the month, 6-7 the variable named second, 8-9 the hour and 10-11 the minute; the
            // last two are ignored.
            String value = number.ToString("00000000000000");
            int second = Convert.ToInt32(value.Substring(6, 2));
            int month = Convert.ToInt32(value.Substring(4, 2));
            int year = Convert.ToInt32(value.Substring(0, 4));
            int hour = Convert.ToInt32(value.Substring(8, 2));
            int minute = Convert.ToInt32(value.Substring(10, 2));

            // The value parsed from digits 6-7 is passed as the day argument, and seconds are
            // fixed at 0. Out-of-range parts make the DateTime constructor throw.
            return new DateTime(year, month, second, hour, minute, 0);
        }

        /// <summary>
        /// convert a number to a human displayable time string
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public String convertToDisplayString(long number)
        {
            return convertToDisplayString(convertToDateTime(number));
            
        }

        public String convertToDisplayString(DateTime date)
        {
            return date.ToString("dd.MM.yyyy, HH:mm");
        }


        public void setValue(DateTime value)
        {
            this.SelectedDate = value;
        }

        public DateTime getValue()
        {
            return SelectedDate;
        }
    }
}
