using System;
using System.Globalization;
using System.Windows.Controls;

namespace DalroFen.component
{
	/// <summary>
	/// Input box for scaled decimals: the integer value times ConversionFactor is shown with
	/// FloatDigitCount decimals, and the steps are given in shown units. ToolTipSetup is raised
	/// when the tooltip opens, so its text can be built then.
	/// </summary>
	public class FloatingNumberBox : NumberBoxBase
	{
		private int floatDigitCount = 1;

		public FloatingNumberBox()
		{
			ToolTipOpening += (sender, e) => ToolTipSetup?.Invoke(this, e);
		}

		public event EventHandler<ToolTipEventArgs> ToolTipSetup;

		public int FloatDigitCount
		{
			get { return floatDigitCount; }
			set { floatDigitCount = value; updateText(); }
		}

		public double SingleStepIncrement { get; set; } = 1;
		public double AutoStepIncrement { get; set; } = 1;

		protected override double SingleStep { get { return SingleStepIncrement / ConversionFactor; } }
		protected override double AutoStep { get { return AutoStepIncrement / ConversionFactor; } }

		public override string convertToDisplayString(int value)
		{
			return pad((value * ConversionFactor).ToString("F" + Math.Max(0, floatDigitCount), CultureInfo.CurrentCulture));
		}
	}
}
