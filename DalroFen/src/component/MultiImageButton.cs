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
	/// <summary>
	/// A grid that allows all ImageButtons inside to react on the same mouse-events
	/// whenever one imagebutton would react
	/// </summary>
	public class MultiImageButton : Grid
	{
		/// <summary>
		/// The preview events tunnel down to the grid before any child sees them, so every
		/// ImageButton gets the same move, press and release whichever child was hit. MouseEnter
		/// and MouseLeave fire for the grid as a whole.
		/// </summary>
		public MultiImageButton() 
		{
			MouseEnter += OnMouseEnter;
			MouseLeave += OnMouseLeave;
			PreviewMouseMove += OnPreviewMouseMove;
			PreviewMouseLeftButtonDown += OnPreviewMouseDown;
			PreviewMouseLeftButtonUp += OnPreviewMouseUp;
		}

		/// <summary>
		/// annouces Mouse Enter to all Images of the Grid
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnMouseEnter(object sender, MouseEventArgs e)
		{
			// The children are read again on every event, so buttons added later are included.
			foreach (object obj in Children)
			{
				ImageButton btn = obj as ImageButton;
				if (btn != null)
				{
					// The sender passed on is the grid, not the image button receiving the call.
					btn.OnMouseEnter(sender, e);
				}
			}
		}
		/// <summary>
		/// annouces Mouse Leave to all Images of the Grid
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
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

		/// <summary>
		/// annouces Mouse Move to all Images of the Grid PREVIEW
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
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
		/// <summary>
		/// annouces Mouse Down to all Images of the Grid PREVIEW
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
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
		/// <summary>
		/// annouces Mouse Up to all Images of the Grid PREVIEW
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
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
