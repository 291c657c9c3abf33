using System;
using System.Globalization;

namespace DalroFen.component
{
	/// <summary>
	/// Integer input box with up and down stepping and auto-repeat; the number shown is the value
	/// times ConversionFactor, rounded to a whole number.
	/// </summary>
	public class NumberBox : NumberBoxBase
	{
		public int SingleStepIncrement { get; set; } = 1;
		public int AutoStepIncrement { get; set; } = 1;

		protected override double SingleStep { get { return SingleStepIncrement; } }
		protected override double AutoStep { get { return AutoStepIncrement; } }

		public override string convertToDisplayString(int value)
		{
			return pad(Math.Round(value * ConversionFactor).ToString("0", CultureInfo.CurrentCulture));
		}
	}
}
