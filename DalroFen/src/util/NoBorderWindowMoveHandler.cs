using System.Windows;
using System.Windows.Input;

namespace DalroFen.util
{
	/// <summary>
	/// Lets a borderless window be dragged by its header with the left mouse button; it does not
	/// resize.
	/// </summary>
	public class NoBorderWindowMoveHandler
	{
		private readonly Window window;

		public NoBorderWindowMoveHandler(Window window, UIElement header)
		{
			this.window = window;
			header.MouseDown += OnMouseDownMoveWindow;
		}

		private void OnMouseDownMoveWindow(object sender, MouseButtonEventArgs e)
		{
			if (e.ButtonState == MouseButtonState.Pressed && e.ChangedButton == MouseButton.Left)
			{
				window.DragMove();
			}
		}
	}
}
