/*
 * A borderless dialog offering choices as buttons, which the caller builds with addSelection and
 * addSpacer. Clicking a button stores its key, sets WasOK and closes at once. An entry marked
 * checked, or picked through setSelection, is shown bold, becomes the preselected result and
 * reveals the otherwise hidden OK button. After closing, callers check WasOK and read the key from
 * getSelection. Return confirms only when a result is set, while Escape and Cancel close without
 * confirming.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DalroFen.component;
using DalroFen.util;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Windows.Media.Effects;
using DalroFen.effect;

namespace DalroFen.dialog
{
    /// <summary>
    /// Interaction logic for QuickSelectionInputWindow.xaml
    /// </summary>
    public partial class QuickSelectionInputWindow : Window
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

        /// <summary>
        /// Key of the clicked or preselected entry; it stays null until one is marked, and Return
        /// tests it before confirming.
        /// </summary>
        private string result;

        public QuickSelectionInputWindow()
		{
            InitializeComponent();
            if (VALLATECControlManager.RESOURCES != null)
            {
                Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }

            WasOK = false;
			Activated += OnActivated;
	        KeyDown += OnKeyDown;

            // OK stays hidden until an entry is preselected, because with no result there is
            // nothing to confirm.
            btnOk.Visibility = Visibility.Hidden;

            new util.NoBorderWindowMoveHandler(this, header);


            if (VALLATECControlManager.DialogTheme.TitleColor != null) { header.Background = VALLATECControlManager.DialogTheme.TitleColor; }
		}

		/// <summary>
		/// Same one-time setup as the other dialogs: scale by SCALE, grow the window to fit, and
		/// centre it on the owner using display-scaled coordinates.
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
		    Activated -= OnActivated;
            btnCancel.Focus();
        }

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape) { Close(); }
			// Return confirms only a non-empty key; with no preselection it closes like Escape,
			// leaving WasOK false.
			if (e.Key == Key.Return)
			{
				if (! string.IsNullOrEmpty(result)) { WasOK = true; }
				Close();
			}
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
		/// Spacers are plain Grids, so the Button type tests in setSelection skip them.
		/// </summary>
		public void addSpacer(int space = 10)
		{
			Grid grid = new Grid();
			grid.Height = space;
			selectionList.Children.Add(grid);
		}

		/// <summary>
		/// Buttons appear in call order, and the key travels in Tag. A background brush also adds a
		/// brightness effect plus hover handlers. Only these buttons get the handlers, because
		/// OnEnter and OnLeave cast Effect to that effect type.
		/// </summary>
		public void addSelection(string key, string text, bool ischecked = false, Brush bground = null)
		{
			Button rb = new Button();
			rb.FontSize = content.FontSize;
			rb.Margin = new Thickness(35, 0, 35, 5);
			rb.Padding = new Thickness(7, -4, 0, 0);
			rb.Tag = key;
			rb.Content = text;
			if (bground != null)
			{
				rb.Background =  bground;
				rb.Effect = new BrightnessContrastGammaEffect();
				rb.MouseEnter += OnEnter;
				rb.MouseLeave += OnLeave;
			}

			// If several entries are marked checked, each is bold, but result keeps the key of the
			// last one added.
			if (ischecked)
			{
				rb.FontWeight = FontWeights.Bold;
				result = key;
				btnOk.Visibility = Visibility.Visible;
			}

			rb.Click += onClick;

			selectionList.Children.Add(rb);
		}
        /// <summary>
        /// Hover feedback: gamma rises to 1.1 on enter, and OnLeave resets it to 1.
        /// </summary>
        private void OnEnter(object sender, MouseEventArgs e)
        {
            (((Button)sender).Effect as BrightnessContrastGammaEffect).Gamma = 1.1;
	    }
        private void OnLeave(object sender, MouseEventArgs e)
        {
            (((Button)sender).Effect as BrightnessContrastGammaEffect).Gamma = 1;
	    }

		/// <summary>
		/// A click commits at once, overwriting any preselected key and closing without needing OK.
		/// </summary>
		private void onClick(object sender, RoutedEventArgs e)
		{
			Button rb = sender as Button;
			result = rb.Tag.ToString();
			WasOK = true;
			Close();
		}

		public string getSelection()
		{
			return result;
		}

		/// <summary>
		/// Bolds every button whose Tag equals key and resets the rest to normal weight. An unknown
		/// key unbolds all buttons but leaves result and OK visibility unchanged.
		/// </summary>
		public void setSelection(string key)
		{
			foreach (var item in selectionList.Children)
			{
				if (item is Button)
				{
					Button rb = ((Button) item);
					if (key == rb.Tag.ToString())
					{
						rb.FontWeight = FontWeights.Bold;
						result = key;
						btnOk.Visibility = Visibility.Visible;
					}
					else
					{
						rb.FontWeight = FontWeights.Normal;
					}
				}
			}
		}

    }
}
