using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DalroFen.util;

namespace DalroFen.component
{
	/// <summary>
	/// An on/off switch: a click flips IsChecked and raises Click; setting IsChecked from code
	/// raises nothing.
	/// </summary>
	public partial class SwitchBox : UserControl
	{
		private bool isChecked;

		public SwitchBox()
		{
			InitializeComponent();
		}

		public event EventHandler Click;

		public bool IsChecked
		{
			get { return isChecked; }
			set
			{
				isChecked = value;
				knob.HorizontalAlignment = value ? HorizontalAlignment.Right : HorizontalAlignment.Left;
				track.Background = value ? Brushes.LimeGreen : Brushes.LightGray;
			}
		}

		public void setToolTip(ToolTip toolTip)
		{
			ToolTip = toolTip;
		}

		public void setToolTip(string description, string title, string footer)
		{
			ToolTip = UITool.createTooltip(description, title, footer, 220);
		}

		private void OnTrackClick(object sender, MouseButtonEventArgs e)
		{
			if (IsEnabled)
			{
				IsChecked = !IsChecked;
				Click?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
