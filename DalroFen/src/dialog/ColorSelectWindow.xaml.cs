/*
 * A borderless dialog for choosing an RGB color from three numeric inputs (red, green, blue), a
 * picker image sampled under the mouse, clickable palette rectangles, and a swatch named color
 * that previews the choice. Every committing path ends in setColor, which writes all three inputs
 * and repaints the swatch, so the inputs and the swatch stay in step. Hovering over the picker
 * only repaints the swatch, leaving it restores the swatch from the inputs, and clicking commits
 * the sampled pixel. After closing, callers read getColor and check WasOk, which only the OK
 * button sets.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DalroFen.component;
using DalroFen.util;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace DalroFen.dialog
{
    public partial class ColorSelectWindow : Window
    {
        public String Header
        {
            get { return header.Content.ToString(); }
            set { header.Content = value; }
        }
        public bool WasOk { get; set; }

		/// <summary>
		/// The shared dictionary is merged before FindResource is called for the tooltip strings,
		/// so keys defined there are visible to those lookups.
		/// </summary>
		public ColorSelectWindow()
		{
			InitializeComponent();
            if (VALLATECControlManager.RESOURCES != null)
            {
                Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }

            new util.NoBorderWindowMoveHandler(this, header);


            if (VALLATECControlManager.DialogTheme.TitleColor != null) { header.Background = VALLATECControlManager.DialogTheme.TitleColor; }

			red.setToolTip(FindResource("COLORPICKER_COLOR_RED_TOOLTIP").ToString(),  "", "");
            green.setToolTip(FindResource("COLORPICKER_COLOR_GREEN_TOOLTIP").ToString(), "", ""  );
            blue.setToolTip(FindResource("COLORPICKER_COLOR_BLUE_TOOLTIP").ToString(), "", "");

			// Each edit re-reads all three inputs, so the swatch always shows the full triple, not
			// just the channel that changed.
			red.ValueChange += OnTextColorChange;
            green.ValueChange += OnTextColorChange;
            blue.ValueChange += OnTextColorChange;

            picker.MouseMove += OnPickerMouseMove;
            picker.MouseLeave += OnPickerMouseLeave;
            picker.MouseDown += OnPickerMouseDown;

            KeyDown += OnKeyDown;

            // Starting false means that closing by any route other than OK reports no choice.
            WasOk = false;
		}

        /// <summary>
        /// Runs once on activation. It scales the border content by SCALE and grows the window by
        /// the same factor so the scaled content fits. It then centres the window horizontally on
        /// the owner, 150 units below the owner's top. The owner's screen point is in device
        /// pixels, so it is divided by the display scaling: at 1.5 scaling, an owner at x=300 px
        /// gives 200.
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
		    // Unsubscribing keeps this setup to one run; otherwise every reactivation would
		    // multiply Width and Height by SCALE again.
		    Activated -= OnActivated;
            btnCancel.Focus();
        }
        private void OnPickerMouseDown(object sender, MouseButtonEventArgs e)
        {
            byte red;
            byte green;
            byte blue;

            if (UITool.getPixelColorUnderMouse(picker, out red, out green, out blue))
            {
                setColor(red, green, blue);
            }

        }
        /// <summary>
        /// Leaving the picker discards the hover preview by re-applying the committed input values
        /// to the swatch.
        /// </summary>
        private void OnPickerMouseLeave(object sender, MouseEventArgs e)
        {
            byte red;
            byte green;
            byte blue;

            getColor(out red, out green, out blue);
            setColor(red, green, blue);

        }
        /// <summary>
        /// Preview only: the inputs are untouched, so nothing is committed until a mouse button is
        /// pressed.
        /// </summary>
        private void OnPickerMouseMove(object sender, MouseEventArgs e)
        {
            byte red;
            byte green;
            byte blue;

            if (UITool.getPixelColorUnderMouse(picker, out red, out green, out blue))
            {
                color.Fill = new SolidColorBrush(Color.FromRgb(red,green,blue));
            }
        }
		private void OnTextColorChange(object sender, EventArgs e)
		{
			setColor((byte)red.getValue(), (byte)green.getValue(), (byte)blue.getValue());
		}

		/// <summary>
		/// The sender must be a Rectangle whose Fill is a SolidColorBrush; the brush's alpha
		/// channel is dropped.
		/// </summary>
		private void OnPaletteColorClick(object sender, MouseButtonEventArgs e)
		{
			Rectangle rectangle = sender as Rectangle;
			SolidColorBrush brush = rectangle.Fill as SolidColorBrush;
			setColor(brush.Color.R, brush.Color.G, brush.Color.B);
		}

        public void setColor(byte red, byte green, byte blue)
        {
			this.red.setValue(red);
            this.green.setValue(green);
            this.blue.setValue(blue);
            color.Fill = new SolidColorBrush(Color.FromRgb(red, green, blue));
        }
        /// <summary>
        /// Reads the committed color from the inputs rather than the swatch, so a hover preview is
        /// never returned.
        /// </summary>
        public void getColor(out byte red, out byte green, out byte blue)
        {
			red = (byte)this.red.getValue();
			green = (byte)this.green.getValue();
			blue = (byte)this.blue.getValue();
        }

        private void OnOKClick(object sender, RoutedEventArgs e) {
            WasOk = true;
            Close();
        }
        private void OnCancelClick(object sender, RoutedEventArgs e) {

            Close();
		}

		/// <summary>
		/// Return and Escape both close without setting WasOk, so a keyboard close reports no
		/// choice.
		/// </summary>
		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Escape) { Close(); }
		}

    }
}
