/*
 * A dialog that asks for one line of text. It has a message, a label and a text field whose text
 * is exposed as Value. WasOK is true only after the OK button; Return, Escape and Cancel close the
 * window with WasOK false. On first activation the border is scaled by the shared SCALE and the
 * window is centered across its owner, 150 units below the owner's top.
 */
using DalroFen.component;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DalroFen.util;

namespace DalroFen.dialog
{
    /// <summary>
    /// StringInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StringInputWindow : Window
    {
        public StringInputWindow()
        {
            InitializeComponent();
            if (VALLATECControlManager.RESOURCES != null)
            {
                Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }

            WasOK = false;
            Activated += OnActivated;
            KeyDown += OnKeyDown;
            new NoBorderWindowMoveHandler(this, header);
            if (VALLATECControlManager.DialogTheme.TitleColor != null)
            {
                header.Background = VALLATECControlManager.DialogTheme.TitleColor;
            }
        }

        private void OnActivated(object sender, EventArgs e)
        {
            // Detached after the first time, so that a later activation does not scale the size again.
            Activated -= OnActivated;
            ScaleTransform tf = new ScaleTransform(VALLATECControlManager.SCALE, VALLATECControlManager.SCALE, 0, 0);
            windowBorder.RenderTransform = tf;
            // Width and height grow by SCALE, so at 1.25 a 320 by 160 window becomes 400 by 200,
            // which leaves room for the scaled border.
            Width = ActualWidth * VALLATECControlManager.SCALE;
            Height = ActualHeight * VALLATECControlManager.SCALE;
            UpdateLayout();
            if (Owner != null)
            {
                Point scale = UITool.getDisplayScaling(Owner);
                Point myLocation = Owner.PointToScreen(new Point(0,0));
                Left = myLocation.X / scale.X + Owner.ActualWidth / 2 - ActualWidth / 2;
                Top = myLocation.Y / scale.Y + 150;
            }
            btnCancel.Focus();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Return also closes the dialog but leaves WasOK false, so the caller should treat it
            // as cancelled.
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            WasOK = true;
            Close();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            WasOK = false;
            Close();
        }

        public string Content
        {
            get { return content.Content.ToString(); }
            // Reads the label named content rather than the window's own Content, which this
            // string property hides.
            set { content.Content = value; }
        }

        public string Header
        {
            get { return header.Content.ToString(); }
            set { header.Content = value; }
        }

        public string Text
        {
            get { return key.Content.ToString(); }
            set { key.Content = value; }
        }

        public String Value
        {
            // this.value is the text field; inside the setter, the bare word value is the incoming
            // string.
            get { return this.value.Text; }
            set { this.value.Text = value; }
        }

        public bool WasOK { get; set; }
    }
}
