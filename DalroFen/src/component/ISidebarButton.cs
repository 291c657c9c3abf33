/*
 * Read-only title, normal icon and highlighted icon that a sidebar button exposes.
 */
using System.Windows.Media;

namespace DalroFen.component
{
	public interface ISidebarButton
	{
		string Title {
			get;
		}

		ImageSource Icon {
			get;
		}

		ImageSource HighlightedIcon {
			get;
		}
	}
}
