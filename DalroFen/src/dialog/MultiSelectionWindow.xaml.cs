/*
 * A dialog that lists checkboxes, each tagged with a key chosen by the caller, with optional empty
 * spacer rows between them. The caller adds rows with addSelection and addSpacer, shows the
 * window, then reads WasOK and getSelectionResult. WasOK becomes true only through the OK button;
 * Cancel, Return and Escape close the window with WasOK false. On first activation the border is
 * scaled by the shared SCALE and the window is centered across its owner.
 */
using DalroFen.component;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DalroFen.util;

namespace DalroFen.dialog
{
    /// <summary>
    /// MultiSelectionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MultiSelectionWindow : Window
    {        
        public MultiSelectionWindow()
        {
            InitializeComponent();
            if (VALLATECControlManager.RESOURCES != null)
            {
                Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }

            // WasOK starts false, so any way of closing except OK counts as not confirmed.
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
            // Focus lands on Cancel rather than OK.
            btnCancel.Focus();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Return closes the window the same way Escape does and leaves WasOK unchanged, so
            // pressing Return does not confirm.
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

        public void addSpacer(int space = 10)
        {
            Grid grid = new Grid();
            // This adds an empty Grid of the given height, 10 units by default. getSelectionResult
            // skips it because it is not a CheckBox.
            grid.Height = space;
            selectionList.Children.Add(grid);
        }

        public void addSelection(string key, string text, bool ischecked = false)
        {
            CheckBox selection = new CheckBox();
            selection.FontSize = content.FontSize;
            selection.Margin = new Thickness(35,0,0,5);
            selection.Padding = new Thickness(7,-4,0,0);
            // The key is stored in Tag and read back as a string by getSelectionResult.
            selection.Tag = key;
            selection.Content = text;
            selection.IsChecked = ischecked;
            selectionList.Children.Add(selection);
        }

        public Dictionary<string, bool> getSelectionResult()
        {
            Dictionary<string, bool> result = new Dictionary<string, bool>();
            foreach (UIElement element in selectionList.Children)
            {
                if (element is CheckBox)
                {
                    CheckBox cb = (CheckBox)element;
                    // Entries are added in child order. A duplicate key makes Dictionary.Add
                    // throw, so each key passed to addSelection must be unique. For example, rows
                    // a (checked) and b (unchecked) give {a: true, b: false}.
                    result.Add(cb.Tag.ToString(), cb.IsChecked.Value);
                }
            }
            return result;
        }

        public bool WasOK { get; set; }
    }
}
