/*
 * A one-button message dialog with a draggable header, an optional theme title color and one of
 * three icons, with information as the default. It closes on Return, Escape or the OK button.
 * OnActivated scales the border by the shared SCALE once, centers the window across its owner and
 * focuses OK.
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
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        public enum Icon { ERROR, WARNING, INFO }
        private Icon iconType;

        public MessageWindow()
        {
            InitializeComponent();
            if (VALLATECControlManager.RESOURCES != null)
            {
                // The shared dictionary is merged only when VALLATECControlManager.RESOURCES has
                // been set.
                Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }

            // The NoBorderWindowMoveHandler instance is not stored; it is given this window and
            // the header.
            new NoBorderWindowMoveHandler(this, header);
            if (VALLATECControlManager.DialogTheme.TitleColor != null)
            {
                header.Background = VALLATECControlManager.DialogTheme.TitleColor;
            }
            // This sets the property rather than the field, so the icon visibility is applied
            // during construction.
            IconType = Icon.INFO;

            KeyDown += OnKeyDown;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();
        }

        private void OnActivated(object sender, EventArgs e)
        {
            // Detached after the first time, so that a later activation does not scale the size again.
            Activated -= OnActivated;
            ScaleTransform tf = new ScaleTransform(VALLATECControlManager.SCALE, VALLATECControlManager.SCALE, 0, 0);
            windowBorder.RenderTransform = tf;
            // The window grows by SCALE because the render transform alone does not enlarge its
            // layout size.
            Width = ActualWidth * VALLATECControlManager.SCALE;
            Height = ActualHeight * VALLATECControlManager.SCALE;
            UpdateLayout();
            if (Owner != null)
            {
                Point scale = UITool.getDisplayScaling(Owner);
                Point myLocation = Owner.PointToScreen(new Point(0, 0));
                // The owner's screen origin is divided by the display scaling, then half the
                // owner's width is added and half of this window's width is subtracted; the top
                // sits 150 units below the owner's top.
                Left = myLocation.X / scale.X + Owner.ActualWidth / 2 - ActualWidth / 2;
                Top = myLocation.Y / scale.Y + 150;
            }
            btnOk.Focus();
        }


        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public string Content
        {
            // This property hides the window's own Content and reads the label named content
            // instead. The getter calls ToString on that label's Content, so a value must be set
            // first.
            get { return content.Content.ToString(); }
            set { content.Content = value; }
        }

        public string Header
        {
            get { return header.Content.ToString(); }
            set { header.Content = value; }
        }

        public Icon IconType 
        {
            get { return iconType; }
            set
            {
                iconType = value;
                // Only the icon that matches the new value is visible; the other two collapse and
                // take up no space.
                iconError.Visibility = iconType == Icon.ERROR ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                iconWarning.Visibility = iconType == Icon.WARNING ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                iconInfo.Visibility = iconType == Icon.INFO ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }
    }
}
