using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DalroFen.component
{
	/// <summary>
	/// A group of data components that folds open and closed. The components inside report their
	/// visibility through setVisible; the group hides itself while none of them is visible.
	/// </summary>
	public class FoldableGroup : Expander
	{
		private readonly Dictionary<UIElement, bool> childVisibility = new Dictionary<UIElement, bool>();

		public void setVisible(UIElement child, bool visible)
		{
			child.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
			childVisibility[child] = visible;
			Visibility = childVisibility.ContainsValue(true) ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}
