/*
 * A borderless OK/Cancel question dialog. Callers set Header, Content and ButtonStyle, show the
 * window, then read WasOK, which only the OK button sets to true. On its first activation the
 * window scales its border and size by VALLATECControlManager.SCALE. It then positions itself
 * relative to its owner and focuses the default button chosen by ButtonStyle.
 */
using DalroFen.util;
using System;
using System.Windows;
using System.Windows.Media;

namespace DalroFen.dialog
{
    /// <summary>
    /// Interaktionslogik für QuestionWindow.xaml
    /// </summary>
    public partial class QuestionWindow : Window
    {
        public enum BUTTONSTYLE
        {
            OK_CANCEL_DEFAULT_OK,
            OK_CANCEL_DEFAULT_CANCEL,
            
        }
        public QuestionWindow()
        {
            InitializeComponent();
            if (VALLATECControlManager.RESOURCES != null)
            {
                this.Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }
            WasOK = false;
            this.Activated += OnActivated;
            this.KeyDown += OnKeyDown;
            new NoBorderWindowMoveHandler(this, header);
            if (VALLATECControlManager.DialogTheme.TitleColor != null)
            {   
                header.Background = VALLATECControlManager.DialogTheme.TitleColor;
            }
            
        }

        public BUTTONSTYLE ButtonStyle { get; set; } = BUTTONSTYLE.OK_CANCEL_DEFAULT_CANCEL;

        void OnActivated(object sender, EventArgs e)
        {
            // Detached after the first time, so that a later activation does not scale the size again.
            Activated -= OnActivated;
            ScaleTransform transform = new ScaleTransform(VALLATECControlManager.SCALE, VALLATECControlManager.SCALE);

            this.windowBorder.RenderTransform = transform;
            // The window size grows by the same factor as the render transform so the scaled
            // content fits. For example, 400 wide at a SCALE of 1.25 becomes 500.
            this.Width = ActualWidth * VALLATECControlManager.SCALE;
            this.Height = ActualHeight * VALLATECControlManager.SCALE;
            UpdateLayout();
            if (Owner != null)
            {
                Point pScaling = UITool.getDisplayScaling(this.Owner);
                Point pScreen = this.Owner.PointToScreen(new Point(0, 0));
                // The owner's screen position is in device pixels, and dividing by the display
                // scaling converts it to WPF units; for example, 300 px at 1.5 gives 200. The
                // dialog is centred horizontally on the owner and placed 150 units below the
                // owner's top.
                this.Left = pScreen.X / pScaling.X + this.Owner.ActualWidth / 2 - ActualWidth / 2;
                this.Top = pScreen.Y / pScaling.Y + 150;
            }
            if (ButtonStyle == BUTTONSTYLE.OK_CANCEL_DEFAULT_OK)
            {
                this.btnOk.Focus();
            } else
            {
                this.btnCancel.Focus();
            }
            
        }

        void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        { 
            // Either key closes the window without changing WasOK, so the result stays false
            // unless OK was clicked.
            if (e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close();
            }
        }

        void OnOKClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.WasOK = true;
            this.Close();

        }

        void OnCancelClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.WasOK = false;
            this.Close();
        }

        /// <summary>
        /// Reads and writes the label named content, not the window's own Content property.
        /// </summary>
        public string Content
        {
            get { return this.content.Content.ToString(); }
            set { this.content.Content = value; }
        }

        public string Header
        {
            get { return this.header.Content.ToString(); }
            set { this.header.Content = value; }
        }

        public bool WasOK { get; set; }
    }

}
