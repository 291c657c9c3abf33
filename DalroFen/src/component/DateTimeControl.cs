/*
 * Combines a calendar day with the hour and minute number boxes into one DateTime, and raises
 * ValueChange whenever any of the three reports a change.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalroFen.component
{
	/// <summary>
	/// Interaction logic for DateTimeControl.xaml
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
			// Set before the handlers are attached, so the initial value raises no ValueChange.
			SelectedDate = DateTime.Now;
			calendar.SelectedDatesChanged += OnDateChanged;
			hour.ValueChange += OnDateChanged;
			minute.ValueChange += OnDateChanged;
		}

		private void OnDateChanged(object sender, EventArgs e)
		{
			ValueChange?.Invoke(this, EventArgs.Empty);
		}

		public DateTime SelectedDate
		{
			get
			{
				// Requires the calendar to have a selected date; casting a null value throws.
				DateTime tmp = (DateTime)calendar.SelectedDate;
				// Hour and minute are replaced by adding the difference: a calendar value at 09:00
				// with the hour box at 14 adds 5 hours.
				int diff = hour.getValue() - tmp.Hour;
				tmp = tmp.AddHours(diff);
				
				diff = minute.getValue() - tmp.Minute;
				tmp = tmp.AddMinutes(diff);

				// Every read writes the combined value back into the calendar and both boxes.
				SelectedDate = tmp;

				return tmp;
			}
			set
			{
				DateTime date = value;

				calendar.DisplayDate = date;
				calendar.SelectedDate = date;
				hour.setValue(date.Hour);
				minute.setValue(date.Minute);
			} 
		}

		public void setValue(DateTime value)
		{
			SelectedDate = value;
		}

		public DateTime getValue()
		{
			return SelectedDate;
		}

		public Brush CalendarBorderBrush
		{
			get { return calendar.BorderBrush; }
			set { calendar.BorderBrush = value; }
		}

		public event System.EventHandler ValueChange;
	}
}
