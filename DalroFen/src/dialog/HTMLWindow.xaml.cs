/*
 * A borderless message dialog that shows the text assigned through the write-only HTML property in
 * a label and closes on OK, Return or Escape. It carries no result flag. Nonzero constructor sizes
 * fix the label's dimensions, and OnActivated scales the window and centres it on its owner.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DalroFen.component;
using DalroFen.util;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace DalroFen.dialog
{
    public partial class HTMLWindow : Window
    {
        public String Header
        {
            get { return header.Content.ToString(); }
            set { header.Content = value; }
        }
		public String HTML
		{
			set { htmlLabel.Text = value; }
		}

		/// <summary>
		/// A value of 0 leaves that dimension to layout; new HTMLWindow(400) fixes only the label
		/// width.
		/// </summary>
		public HTMLWindow(int width=0, int height=0)
		{
			InitializeComponent();
            if (VALLATECControlManager.RESOURCES != null)
            {
                Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }

			new util.NoBorderWindowMoveHandler(this, header);


            if (VALLATECControlManager.DialogTheme.TitleColor != null) { header.Background = VALLATECControlManager.DialogTheme.TitleColor; }

			if (width != 0) { htmlLabel.Width = width; }
			if (height != 0) { htmlLabel.Height = height; }

			KeyDown += OnKeyDown;
		}

        /// <summary>
        /// Scales the content by SCALE and enlarges the window to match. It places the window
        /// centred horizontally on the owner and 150 units below its top, after converting the
        /// owner's pixel position by the display scaling.
        /// </summary>
        private void OnActivated(object sender, EventArgs e)
	    {
		    ScaleTransform scale = new ScaleTransform(VALLATECControlManager.SCALE, VALLATECControlManager.SCALE, 0, 0);
            windowBorder.RenderTransform = scale;

            Width = ActualWidth * VALLATECControlManager.SCALE;
		    Height = ActualHeight * VALLATECControlManager.SCALE;

		    UpdateLayout();
            if (Owner != null)
            {
                var scaling = UITool.getDisplayScaling(Owner);
                var coord = Owner.PointToScreen(new Point(0.0, 0.0));
                Left = coord.X/scaling.X + Owner.ActualWidth/2 - ActualWidth/2;
                Top = coord.Y/scaling.Y + 150; 
            }
		    // Removing the handler stops the SCALE resize from compounding on later activations.
		    Activated -= OnActivated;
            btnOk.Focus();
	    }

		/// <summary>
		/// Return and Escape act the same as OK, since the dialog has no outcome to report.
		/// </summary>
		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Escape) { Close(); }
		}

        private void OnOKClick(object sender, RoutedEventArgs e) {
           
            Close();
		}
    }
}
