using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using DalroFen.util;

namespace DalroFen.component
{
	/// <summary>
	/// The value a NumberBox event reports: the box's value, or its new minimum or maximum.
	/// </summary>
	public class NumberBoxEventArgs : EventArgs
	{
		public NumberBoxEventArgs(int value)
		{
			Value = value;
		}

		public int Value { get; private set; }
	}

	/// <summary>
	/// What NumberBox and FloatingNumberBox share: an integer value kept between MinValue and
	/// MaxValue, shown as value × ConversionFactor in a text box with the Unit beside it, and up
	/// and down buttons that step once on a click and repeat, after AutoIncrementDelay ms, with
	/// the auto step while held. ValueChange reports changes the user made, AllValueChange every
	/// change.
	/// </summary>
	public abstract class NumberBoxBase : UserControl
	{
		private readonly TextBox text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Right };
		private readonly TextBlock unit = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(3, 0, 3, 0) };
		private readonly RepeatButton up = new RepeatButton { Content = "\u25B2", FontSize = 7, Padding = new Thickness(2, 0, 2, 0), Interval = 50 };
		private readonly RepeatButton down = new RepeatButton { Content = "\u25BC", FontSize = 7, Padding = new Thickness(2, 0, 2, 0), Interval = 50 };
		private int value;
		private int minValue = 0;
		private int maxValue = int.MaxValue;
		private double conversionFactor = 1;
		private int digitCount = 0;
		private int repeatCount;

		protected NumberBoxBase()
		{
			var grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			var buttons = new UniformGrid { Rows = 2, Columns = 1 };
			buttons.Children.Add(up);
			buttons.Children.Add(down);
			Grid.SetColumn(unit, 1);
			Grid.SetColumn(buttons, 2);
			grid.Children.Add(text);
			grid.Children.Add(unit);
			grid.Children.Add(buttons);
			Content = grid;

			up.PreviewMouseLeftButtonDown += (sender, e) => repeatCount = 0;
			down.PreviewMouseLeftButtonDown += (sender, e) => repeatCount = 0;
			up.Click += (sender, e) => step(1);
			down.Click += (sender, e) => step(-1);
			text.KeyDown += OnTextKeyDown;
			text.LostFocus += (sender, e) => applyText();
			AutoIncrementDelay = 500;
			updateText();
		}

		public event EventHandler<NumberBoxEventArgs> ValueChange;
		public event EventHandler<NumberBoxEventArgs> AllValueChange;
		public event EventHandler<NumberBoxEventArgs> MinValueChange;
		public event EventHandler<NumberBoxEventArgs> MaxValueChange;

		public int MinValue
		{
			get { return minValue; }
			set
			{
				minValue = value;
				MinValueChange?.Invoke(this, new NumberBoxEventArgs(value));
				setValue(this.value);
			}
		}

		public int MaxValue
		{
			get { return maxValue; }
			set
			{
				maxValue = value;
				MaxValueChange?.Invoke(this, new NumberBoxEventArgs(value));
				setValue(this.value);
			}
		}

		/// <summary>
		/// The shown number is the value times this factor.
		/// </summary>
		public double ConversionFactor
		{
			get { return conversionFactor; }
			set { conversionFactor = value; updateText(); }
		}

		/// <summary>
		/// The least number of digits before the decimal point; shorter numbers get leading zeros.
		/// </summary>
		public int DigitCount
		{
			get { return digitCount; }
			set { digitCount = value; updateText(); }
		}

		/// <summary>
		/// Milliseconds a step button is held before it repeats.
		/// </summary>
		public int AutoIncrementDelay
		{
			get { return up.Delay; }
			set { up.Delay = value; down.Delay = value; }
		}

		public Brush NumberBackground
		{
			get { return text.Background; }
			set { text.Background = value; }
		}

		public string Unit
		{
			get { return unit.Text; }
			set { unit.Text = value; }
		}

		public int getValue()
		{
			return value;
		}

		/// <summary>
		/// Sets the value, kept within MinValue and MaxValue; raises AllValueChange but not
		/// ValueChange.
		/// </summary>
		public void setValue(int value)
		{
			change(value, false);
		}

		public void setToolTip(string description, string title, string footer)
		{
			ToolTip = UITool.createTooltip(description, title, footer, 220);
		}

		public abstract string convertToDisplayString(int value);

		/// <summary>
		/// The steps in value units, for a click and while the button repeats.
		/// </summary>
		protected abstract double SingleStep { get; }
		protected abstract double AutoStep { get; }

		protected void updateText()
		{
			text.Text = convertToDisplayString(value);
		}

		/// <summary>
		/// The display number with at least DigitCount digits before the point.
		/// </summary>
		protected string pad(string number)
		{
			bool negative = number.StartsWith("-");
			string digits = negative ? number.Substring(1) : number;
			int point = digits.IndexOfAny(new[] { '.', ',' });
			int integerDigits = point < 0 ? digits.Length : point;
			return (negative ? "-" : "") + new string('0', Math.Max(0, DigitCount - integerDigits)) + digits;
		}

		private void change(int newValue, bool byUser)
		{
			newValue = Math.Max(minValue, Math.Min(maxValue, newValue));
			if (newValue != value)
			{
				value = newValue;
				updateText();
				AllValueChange?.Invoke(this, new NumberBoxEventArgs(value));
				if (byUser)
				{
					ValueChange?.Invoke(this, new NumberBoxEventArgs(value));
				}
			}
			else
			{
				updateText();
			}
		}

		private void step(int direction)
		{
			double stepSize = repeatCount++ == 0 ? SingleStep : AutoStep;
			change((int)Math.Max(int.MinValue, Math.Min(int.MaxValue, Math.Round(value + direction * stepSize))), true);
		}

		private void OnTextKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter || e.Key == Key.Return)
			{
				applyText();
			}
		}

		/// <summary>
		/// Takes the typed number, divided by ConversionFactor, as the user's value; text that is
		/// no number shows the value again.
		/// </summary>
		private void applyText()
		{
			double number;
			if (double.TryParse(text.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out number)
				|| double.TryParse(text.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				change((int)Math.Max(int.MinValue, Math.Min(int.MaxValue, Math.Round(number / conversionFactor))), true);
			}
			else
			{
				updateText();
			}
		}
	}
}
