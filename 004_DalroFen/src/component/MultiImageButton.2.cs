using System.Windows;
using System.Windows.Input;

namespace DalroFen.component
{
	/// <summary>
	/// A grid that allows all ImageButtons inside to react on the same mouse-events
	/// whenever one imagebutton would react
	/// </summary>
	public class MultiImageButton : System.Windows.Controls.Grid
	{
		/// <summary>
		/// The preview events tunnel down to the grid before any child sees them, so every
		/// ImageButton gets the same move, press and release whichever child was hit. MouseEnter
		/// and MouseLeave fire for the grid as a whole.
		/// </summary>
		public MultiImageButton()
		{
			this.MouseEnter += this.OnMouseEnter;
			this.MouseLeave += this.OnMouseLeave;
			this.PreviewMouseMove += this.OnPreviewMouseMove;
			this.PreviewMouseLeftButtonDown += this.OnPreviewMouseDown;
			this.PreviewMouseLeftButtonUp += this.OnPreviewMouseUp;
		}

		/// <summary>
		/// annouces Mouse Enter to all Images of the Grid
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnMouseEnter(object sender, MouseEventArgs e)
		{
			foreach (object o in this.Children)
			{
				if(o is ImageButton)
				{
					ImageButton imageButton = (ImageButton)o;
					// The sender passed on is the grid, not the image button receiving the call.
					imageButton.OnMouseEnter(sender, e);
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
            foreach (object o in this.Children)
            {
                if (o is ImageButton)
                {
                    ImageButton imageButton = (ImageButton)o;
                    imageButton.OnMouseLeave(sender, e);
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
            foreach (object o in this.Children)
            {
                if (o is ImageButton)
                {
                    ImageButton imageButton = (ImageButton)o;
                    imageButton.OnMouseMove(sender, e);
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
            foreach (object o in this.Children)
            {
                if (o is ImageButton)
                {
                    ImageButton imageButton = (ImageButton)o;
                    imageButton.OnMouseDown(sender, e);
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
            foreach (object o in this.Children)
            {
                if (o is ImageButton)
                {
                    ImageButton imageButton = (ImageButton)o;
                    imageButton.OnMouseUp(sender, e);
                }
            }
        }
    }
}
