/*
 * Passes this grid's mouse enter, leave, move and left-button down and up events on to every child
 * that is an ImageButton, so stacked image buttons react together. Move and button events are
 * hooked in their preview form, so the children get them while the event is still tunnelling down.
 * The original sender and event args are passed through unchanged, and children of any other type
 * are skipped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalroFen.component
{
	public class MultiImageButton : Grid
	{

		public MultiImageButton() 
		{
			MouseEnter += OnMouseEnter;
			MouseLeave += OnMouseLeave;
			PreviewMouseMove += OnPreviewMouseMove;
			PreviewMouseLeftButtonDown += OnPreviewMouseDown;
			PreviewMouseLeftButtonUp += OnPreviewMouseUp;
		}

		private void OnMouseEnter(object sender, MouseEventArgs e)
		{
			// The children are read again on every event, so buttons added later are included.
			foreach (object obj in Children)
			{
				ImageButton btn = obj as ImageButton;
				if (btn != null)
				{
					btn.OnMouseEnter(sender, e);
				}
			}
		}
		private void OnMouseLeave(object sender, MouseEventArgs e)
		{
			foreach (UIElement obj in Children)
			{
				ImageButton btn = obj as ImageButton;
				if (btn != null)
				{
					btn.OnMouseLeave(sender, e);
				}
			}
		}

		private void OnPreviewMouseMove(object sender, MouseEventArgs e)
		{
			foreach (UIElement obj in Children)
			{
				ImageButton btn = obj as ImageButton;
				if (btn != null)
				{
					btn.OnMouseMove(sender, e);
				}
			}
		}
		private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			foreach (UIElement obj in Children)
			{
				ImageButton btn = obj as ImageButton;
				if (btn != null)
				{
					btn.OnMouseDown(sender, e);
				}
			}
		}
		private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			foreach (UIElement obj in Children)
			{
				ImageButton btn = obj as ImageButton;
				if (btn != null)
				{
					btn.OnMouseUp(sender, e);
				}
			}
		}

	}
}
