/*
 * Holds the date-time picker with OK and Cancel buttons, and merges
 * VALLATECControlManager.RESOURCES into its resources when that is not null.
 */
using System.Windows.Controls;

namespace DalroFen.component
{
	/// <summary>
	/// Interaction logic for DateTimeBoxPopup.xaml
	/// </summary>
	public partial class DateTimeBoxPopup : System.Windows.Controls.UserControl
	{
		public DateTimeBoxPopup()
		{
			InitializeComponent();
			if (VALLATECControlManager.RESOURCES != null)
			{
				this.Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
			}
		}
	}
}
