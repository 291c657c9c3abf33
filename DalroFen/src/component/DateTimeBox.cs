/*
 * Shows a date with minute-precision time as text, next to a drop button that toggles a popup
 * holding a DateTimeBoxPopup; the popup is created on the first click. Opening copies selectedDate
 * into the popup's control. Every close copies the picked value back, updates the label and raises
 * ValueChange only if the value differs. dropButtonPressed and supressOpenDropDown work together
 * so that a press on the button while the popup closes skips the next mouse-up, and the popup does
 * not reopen at once. Timestamp gives the value as a yyyyMMddHHmmss number whose seconds are
 * always zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace DalroFen.component
{
	/// <summary>
	/// Interaction logic for DateTimeBox.xaml
	/// </summary>
	public partial class DateTimeBox : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Null until the first mouse-up on the drop button; the popup handlers rely on it because
		/// the popup can only open after it is created.
		/// </summary>
		private DateTimeBoxPopup datetimeControl = null;
		private bool dropButtonPressed = false;
		/// <summary>
		/// The label stays empty until SelectedDate or Timestamp is set or the popup closes.
		/// </summary>
		private DateTime selectedDate = DateTime.Now;
		/// <summary>
		/// Stays true for one mouse-up only, after the popup closed while the button was pressed.
		/// </summary>
		private bool supressOpenDropDown = false;

		public DateTimeBox()
		{
			InitializeComponent();
			this.dropdown.MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnDropMouseEnter);
			this.dropdown.MouseLeave += new System.Windows.Input.MouseEventHandler(this.OnDropMouseLeave);
			this.dropdown.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.OnDropMouseUp);
			this.dropdown.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnDropMouseDown);
			this.popup.StaysOpen = true;
			this.popup.Opened += OnPopupOpened;
			this.popup.Closed += OnPopupClosed;
			this.IsEnabledChanged += OnIsEnabledChanged;
		}

		private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			down.Source = (ImageSource)FindResource(IsEnabled ? "selector_down" : "selector_down_disabled");
		}

		private void OnDropMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.dropButtonPressed = true;
		}

		private void OnDropMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Hover and normal background colours are fixed RGB values, not resources.
			this.downBackground.Fill = new SolidColorBrush(Color.FromRgb(176, 212, 243));
		}

		private void OnDropMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			this.downBackground.Fill = new SolidColorBrush(Color.FromRgb(217, 218, 218));
		}

		private void OnDropMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (this.supressOpenDropDown)
			{
				// Cleared here so that only one mouse-up is skipped.
				this.supressOpenDropDown = false;
				return;
			}
			if (this.datetimeControl == null)
			{
				this.datetimeControl = new DateTimeBoxPopup();
				this.datetimeControl.btnOk.Click += this.OnDropCancel;
				this.datetimeControl.btnCancel.Click += this.OnDropCancel;
				this.popup.Child = this.datetimeControl;
				// Once the pointer has been inside the popup, a click outside closes it.
				this.popup.MouseEnter += (object snd, System.Windows.Input.MouseEventArgs args) => {
					this.popup.StaysOpen = false;
				};
			}
			// StaysOpen is held true while toggling; OnPopupOpened turns it off only later, so the
			// opening click does not close the popup.
			this.popup.StaysOpen = true;
			this.popup.IsOpen = !this.popup.IsOpen;
		}

		private void OnPopupOpened(object sender, System.EventArgs e)
		{
			this.dropButtonPressed = false;
			datetimeControl.dateControl.SelectedDate = selectedDate;
			// Deferred to idle priority so that the input which opened the popup is handled first;
			// only later clicks outside close it.
			Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
			{
				this.popup.StaysOpen = false;
			}));
		}

		private void OnPopupClosed(object sender, System.EventArgs e)
		{
			// A press still pending when the popup closes moves to the next mouse-up, which is
			// then skipped.
			this.supressOpenDropDown = this.dropButtonPressed;
			this.dropButtonPressed = false;
			DateTime oldDate = new DateTime(selectedDate.Ticks);

			// Received new Datetime so update the displayed date
			selectedDate = datetimeControl.dateControl.SelectedDate;

			SelectedDate = selectedDate;

			// Notify the user something was changed
			if (selectedDate != oldDate)
			{
				ValueChange?.Invoke(this, EventArgs.Empty);
			}
		}

		private void OnDropCancel(object sender, RoutedEventArgs e)
		{
			// Cancel puts the shown date back first, so closing the popup commits nothing.
			if (sender == this.datetimeControl.btnCancel)
				this.datetimeControl.dateControl.SelectedDate = selectedDate;
			this.popup.IsOpen = false;
		}

		public System.DateTime SelectedDate
		{
			get { return this.selectedDate; }
			set
			{
				this.selectedDate = value;
				this.datetext.Content = convertToDisplayString(this.selectedDate);
			}
		}

		public long Timestamp
		{
			// Seconds are written as the literal 00; a four-digit year gives 14 digits, which are
			// parsed as a long.
			get { return Convert.ToInt64(selectedDate.ToString("yyyyMMddHHmm00")); }
			set { SelectedDate = convertToDateTime(value); }
		}

		/// <summary>
		/// Fields come from fixed offsets in the zero-padded 14-digit string: year 0–3, month 4–5,
		/// day 6–7, hour 8–9, minute 10–11. The last two digits are ignored and seconds become 0.
		/// For example, 5 pads to thirteen zeros and a 5, giving month 0, which the DateTime
		/// constructor rejects with an exception.
		/// </summary>
		public DateTime convertToDateTime(long number)
		{
			string numberString = number.ToString("00000000000000");

			int day = Convert.ToInt32(numberString.Substring(6, 2));
			int month = Convert.ToInt32(numberString.Substring(4, 2));
			int year = Convert.ToInt32(numberString.Substring(0, 4));
			int hour = Convert.ToInt32(numberString.Substring(8, 2));
			int minute = Convert.ToInt32(numberString.Substring(10, 2));

			return new DateTime(year, month, day, hour, minute, 0);
		}
		public string convertToDisplayString(long number)
		{
			return convertToDisplayString(convertToDateTime(number));
		}

		public string convertToDisplayString(DateTime date)
		{
			// Day first with a 24-hour clock and no seconds.
			return date.ToString("dd.MM.yyyy, HH:mm");
		}

		public void setValue(DateTime value)
		{
			SelectedDate = value;
		}

		public DateTime getValue()
		{
			return SelectedDate;
		}

		/// <summary>
		/// Raised only when the popup closes with a changed value; setting SelectedDate, Timestamp
		/// or setValue from code does not raise it.
		/// </summary>
		public event System.EventHandler ValueChange;
	}
}
