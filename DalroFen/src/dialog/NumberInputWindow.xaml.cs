/*
 * A dialog that asks for one whole number. It has a message, a label and a number control that
 * holds the value, the unit and the range. The properties pass straight through to those controls.
 * WasOK is true only after the OK button is clicked; Return, Escape and Cancel close the window
 * with WasOK false. On first activation the border is scaled by the shared SCALE, the window is
 * centered across its owner 150 units below the owner's top, and Cancel takes focus.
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
    /// NumberInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NumberInputWindow : Window
    {
        public NumberInputWindow()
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
            // The window grows by SCALE because the render transform alone would not enlarge its
            // layout size. For example, a width of 320 becomes 400 at a SCALE of 1.25.
            Width = ActualWidth * VALLATECControlManager.SCALE;
            Height = ActualHeight * VALLATECControlManager.SCALE;
            UpdateLayout();
            if (Owner != null)
            {
                Point scale = UITool.getDisplayScaling(Owner);
                Point myLocation = Owner.PointToScreen(new Point(0, 0));
                Left = myLocation.X / scale.X + Owner.ActualWidth / 2 - ActualWidth / 2;
                Top = myLocation.Y / scale.Y + 150;
            }
            btnCancel.Focus();
        }


        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Return and Escape both close the window without touching WasOK, so Return does not
            // confirm.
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
            set { content.Content = value; }
        }

        public string Header
        {
            get { return header.Content.ToString(); }
            set { header.Content = value; }
        }

        public string Text
        {
            // Text is the label named key, while Content is the label named content, which hides
            // the window's own Content.
            get { return key.Content.ToString(); }
            set { key.Content = value; }
        }

        public int Value
        {
            // Value, Unit, MinValue and MaxValue are handed to the number control's getValue and
            // setValue methods and to its properties.
            get { return number.getValue(); }
            set { number.setValue(value); }
        }

        public string Unit
        {
            get { return number.Unit; }
            set { number.Unit = value; }
        }

        public int MinValue
        {
            get { return number.MinValue; }
            set { number.MinValue = value; }
        }

        public int MaxValue
        {
            get { return number.MaxValue; }
            set { number.MaxValue = value; }
        }

        public bool WasOK { get; set; }
    }
}
