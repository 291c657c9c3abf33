/*
 * A borderless dialog listing radio buttons, which the caller builds with addSelection and
 * addSpacer, with OK and Cancel buttons. The choice lives only in the radio buttons' checked
 * state, so getSelection scans them for a checked one and setSelection checks one by key. WasOK is
 * set only by the OK button. Keyboard closing and Cancel leave it false.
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
    /// <summary>
    /// Interaction logic for RadioSelectionInputWindow.xaml
    /// </summary>
    public partial class RadioSelectionInputWindow : Window
    {
        public string Header
        {
            get { return header.Content.ToString(); }
            set { header.Content = value; }
        }

        public string Text
        {
            get { return content.Content.ToString(); }
            set { content.Content = value; }
        }

        public bool WasOK { get; set; }

        public RadioSelectionInputWindow()
		{
            InitializeComponent();
            if (VALLATECControlManager.RESOURCES != null)
            {
                Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }

            WasOK = false;
			Activated += OnActivated;
			KeyDown += OnKeyDown;

            new util.NoBorderWindowMoveHandler(this, header);


            if (VALLATECControlManager.DialogTheme.TitleColor != null) { header.Background = VALLATECControlManager.DialogTheme.TitleColor; }
		}

		/// <summary>
		/// Applies SCALE to the content and the window size once, then centres the window on the
		/// owner after dividing the owner's pixel position by the display scaling.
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
		    // Without this unsubscription, each reactivation would scale the window size again.
		    Activated -= OnActivated;
            btnCancel.Focus();
        }

		/// <summary>
		/// Return and Escape both close without setting WasOK, so a keyboard close reports a cancel
		/// even when an entry is checked.
		/// </summary>
		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Escape) { Close(); }
		}

        private void OnOKClick(object sender, RoutedEventArgs e) {
            WasOK = true;
            Close();
        }
        private void OnCancelClick(object sender, RoutedEventArgs e) {
            WasOK = false;
            Close();
		}

		/// <summary>
		/// A plain Grid gap; the RadioButton type tests in the selection methods skip it.
		/// </summary>
		public void addSpacer(int space = 10)
		{
			Grid grid = new Grid();
			grid.Height = space;
			selectionList.Children.Add(grid);
		}

		/// <summary>
		/// The key is stored in Tag and is what getSelection returns when this button is checked.
		/// </summary>
		public void addSelection(string key, string text, bool ischecked = false)
		{
			RadioButton rb = new RadioButton();
			rb.FontSize = content.FontSize;
			rb.Margin = new Thickness(35, 0, 0, 5);
			rb.Padding = new Thickness(7, -4, 0, 0);
			rb.Tag = key;
			rb.Content = text;
			rb.IsChecked = ischecked;
			selectionList.Children.Add(rb);
		}

		/// <summary>
		/// Returns the empty string, not null, when nothing is checked. If several are checked, the
		/// last in list order wins because the loop keeps overwriting.
		/// </summary>
		public string getSelection()
		{
			string selection = "";
			foreach (var item in selectionList.Children)
			{
				if (item is RadioButton)
				{
					RadioButton rb = ((RadioButton) item);
					if (rb.IsChecked.Value) { selection = rb.Tag.ToString(); }
				}
			}
			return selection;
		}

		/// <summary>
		/// Checks the first button whose Tag equals key, then returns. It does not clear other
		/// buttons itself, and an unknown key changes nothing.
		/// </summary>
		public void setSelection(string key)
		{
			foreach (var item in selectionList.Children)
			{
				if (item is RadioButton)
				{
					RadioButton rb = ((RadioButton) item);
					if (key == rb.Tag.ToString()) { rb.IsChecked = true; return; }
				}
			}
		}
    }
}
