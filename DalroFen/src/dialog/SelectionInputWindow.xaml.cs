/*
 * A dialog for choosing one entry from a list of key and text pairs held in the value selector.
 * addSelection fills the list, setSelection and getSelection work by key, and the list displays
 * the text. WasOK becomes true only through the OK button; Return, Escape and Cancel close the
 * window with WasOK false. On first activation the border is scaled by the shared SCALE and the
 * window is centered across its owner.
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
    /// SelectionInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectionInputWindow : Window
    {
        /// <summary>
        /// Wraps one entry. ToString returns the text, so the list shows that text while the key
        /// stays available for getSelection.
        /// </summary>
        private class SelectionItem
        {
            public string key;
            public string text;

            public override string ToString()
            {
                return this.text;
            }
        }

        public SelectionInputWindow()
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
            // The window is enlarged by SCALE to make room for the scaled border, since a render
            // transform does not change layout size.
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
            // Cancel receives focus when the dialog first appears.
            btnCancel.Focus();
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
            get { return key.Content.ToString(); }
            set { key.Content = value; }
        }

        public void addSelection(string key, string text, bool isselected = false)
        {
            SelectionItem selection = new SelectionItem();
            selection.key = key;
            selection.text = text;
            this.value.Items.Add(selection);
            // The first item added is selected at once, and any later item marked isselected
            // replaces that choice. Adding a, then b with isselected, then c leaves b selected at
            // index 1.
            if (this.value.Items.Count == 1)
            {
                this.value.SelectedIndex = 0;
            }
            if (isselected)
            {
                this.value.SelectedIndex = this.value.Items.Count - 1;
            }
        }

        public string getSelection()
        {
            string key = "";
            // If nothing is selected, the type test fails and the empty string set above is
            // returned.
            if (value.SelectedItem is SelectionItem)
            {
                key = ((SelectionItem)value.SelectedItem).key;
            }
            return key;
        }

        public void setSelection(string key)
        {
            foreach (Object item in value.Items)
            {
                // Keys are compared by string equality and the loop stops at the first match; an
                // unknown key leaves the current selection unchanged.
                if (item is SelectionItem && ((SelectionItem)item).key == key)
                {
                    value.SelectedItem = item;
                    break;
                }
            }
        }

        public bool WasOK { get; set; }
    }
}
