/*
 * Shows a row of square image buttons, tracks which one is selected and which is highlighted, and
 * reports clicks and drag-and-drop between buttons through events. add builds a ClippingBorder for
 * each button, stores an Item in its Tag and wires the mouse and drag handlers, and lookups by id
 * walk the items list comparing Item.id. Entering a button highlights it, leaving restores the
 * highlight to the selected one, and a left release or a drag start makes the button selected and
 * raises SelectionChanged. highlight restyles the borders and invalidates the visual, so OnRender
 * can draw the highlighted button's name beside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DalroFen.util;

namespace DalroFen.component
{
    public class Toolbar : WrapPanel
    {
        /// <summary>
        /// Side length of each square button and height of the painted background band; selection
        /// events also report it as the item size.
        /// </summary>
        private static int IMAGE_HEIGHT = 50;

        public event EventHandler<SelectionEventArgs> SelectionChanged;
        public event EventHandler<SelectionEventArgs> SpecialSelection;
        public event EventHandler<DragEventArgs> Drag;

        /// <summary>
        /// Gray used for the band, for unselected buttons and for separators.
        /// </summary>
        private Brush bgBrush = new SolidColorBrush(Color.FromRgb(192, 192, 192));
        private Brush bgBrushSelected = new SolidColorBrush(Color.FromRgb(255, 255, 255));

        /// <summary>
        /// selected holds the id of the chosen button and highlighted the id shown enlarged; they
        /// differ while the pointer hovers over another button.
        /// </summary>
        private Item selectedItem;
        private string selected = "";
        private string highlighted = "";
        /// <summary>
        /// Only buttons are kept here; separators go into Children but not into this list, so
        /// indexes into items and Children can differ.
        /// </summary>
        private List<ClippingBorder> items = new List<ClippingBorder>();
        /// <summary>
        /// Press position relative to the window root, recorded only when a button with a drag
        /// group is pressed; a value means a drag may start on the next move.
        /// </summary>
        private Point? dragStartPoint = null;
        /// <summary>
        /// True while DoDragDrop runs, so onMouseLeave keeps the dragged button highlighted.
        /// </summary>
        private bool dragAndDropActive = false;

        public Toolbar()
        {
            // highlight sizes the highlighted button to this Height, so with 50 here it matches
            // IMAGE_HEIGHT.
            this.Height = 50;
        }


        protected override void OnRender(DrawingContext drawingContext)
        {
            // The band is drawn by the panel itself, and the child buttons render on top of it.
            drawingContext.DrawRectangle(bgBrush, null, new Rect(0, 0, this.ActualWidth, IMAGE_HEIGHT));

            ClippingBorder rect_highlight = null;
            Item item_highlight = null;
            // Takes the first item whose id equals highlighted; if none matches, for example while
            // highlighted is still empty, no label is drawn.
            for (int i = 0; i < items.Count; i++)
            {
                ClippingBorder rect = items[i];
                Item item = (Item)rect.Tag;
                if (item.id == highlighted)
                {
                    item_highlight = item;
                    rect_highlight = rect;
                    break;
                }
            }

            if (rect_highlight != null)
            {
                FrameworkElement parent_highlight = (FrameworkElement)rect_highlight.Parent;

                string text = item_highlight.name;

                // With the pointer off the toolbar the label is drawn empty, which is how the name
                // disappears after onMouseLeave invalidates the visual.
                if(this.IsMouseOver == false)
                {
                    text = "";
                }

                // The label sits 10 units to the right of the border, with its bottom 2 units
                // above the border's bottom: a border at (0, 0) sized 50 with text 18 high puts
                // the text at (60, 30).
                Point loc = rect_highlight.TransformToAncestor(this).Transform(new Point(0D, 0D));

                FormattedText ft = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 15, Brushes.Black);
                drawingContext.DrawText(ft, new Point(loc.X + rect_highlight.Width + 10, loc.Y + rect_highlight.Height - ft.Height -2));

            }
        }

        /// <summary>
        /// Appends a button: id keys all later lookups, data is returned in selection events, and a
        /// non-empty dragGroup makes the button a drag source and a drop target for buttons of the
        /// same group.
        /// </summary>
        public void add(string id, string name, ImageSource image, object data = null, string dragGroup = "", object dragData = null)
        {
            ClippingBorder border = new ClippingBorder();
            border.VerticalAlignment = VerticalAlignment.Top;
            border.BorderThickness = new Thickness(0);
            border.BorderBrush = bgBrush;
            border.ClipToBounds = true;
            border.Height = IMAGE_HEIGHT;
            border.Width = IMAGE_HEIGHT;

            Image img = new Image();
            img.HorizontalAlignment = HorizontalAlignment.Stretch;
            img.VerticalAlignment = VerticalAlignment.Stretch;
            img.Stretch = Stretch.UniformToFill;
            img.SnapsToDevicePixels = true;
            img.ClipToBounds = true;
            RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);
            img.Source = image;

            border.Child = img;

            Item item = new Item();
            item.id = id;
            item.name = name;
            item.data = data;
            item.dragGroup = dragGroup;
            item.dragData = dragData;
            border.Tag = item;
            border.MouseEnter += new MouseEventHandler(onMouseEnter);
            border.MouseLeave += new MouseEventHandler(onMouseLeave);
            border.MouseDown += new MouseButtonEventHandler(onMouseDown);
            border.MouseUp += new MouseButtonEventHandler(onMouseUp);
            border.MouseMove += new MouseEventHandler(onMouseMove);

            // drag and drop events
            if (dragGroup != "")
            {
                // Buttons with an empty group get no drop handlers, so nothing can be dropped on
                // them.
                border.AllowDrop = true;
                border.DragEnter += new DragEventHandler(OnDragEnterOver);
                border.DragOver += new DragEventHandler(OnDragEnterOver);
                border.Drop += new DragEventHandler(OnDrop);
            }


            items.Add(border);
            // The first button added becomes the selection, but highlight is not called, so it
            // keeps the plain look until selectedID is set or the pointer leaves a button.
            if (selectedItem == null)
            {
                selectedItem = item;
                selected = item.id;
            }
            this.Children.Add(border);
        }

        public void addSeparator()
        {
            // Appends after everything already in Children, including earlier separators.
            insertSeparator(this.Children.Count);
        }

        /// <summary>
        /// position indexes Children, which mixes buttons and separators, not the items list.
        /// </summary>
        public void insertSeparator(int position)
        {
            StackPanel border = new StackPanel();
            border.Background = bgBrush;
            border.Width = 2;
            border.Height = IMAGE_HEIGHT;
            border.Orientation = Orientation.Vertical;
            border.VerticalAlignment = VerticalAlignment.Top;

            if (items.Count > 0)
            {
                // The separator's Tag gets the Item of the most recently added button; with no
                // buttons yet it stays null.
                border.Tag = (Item)items[items.Count - 1].Tag;
            }

            Grid line = new Grid();
            line.Background = new SolidColorBrush(Color.FromRgb(224, 224, 224));
            line.Width = 2;
            line.Height = IMAGE_HEIGHT / 2;
            line.VerticalAlignment = VerticalAlignment.Center;
            // The top margin centres the half-height line: (50 - 25) / 2 = 12.5.
            line.Margin = new Thickness(0, (IMAGE_HEIGHT - line.Height) / 2, 0, 0);
            border.Children.Add(line);

            this.Children.Insert(position, border);
        }

        /// <summary>
        /// Changes only the first button with the id, and an unknown id does nothing; Collapsed
        /// lets the WrapPanel close the gap.
        /// </summary>
        public void setVisible(string id, bool visible)
        {
            for (int i = 0; i < items.Count; i++)
            {
                ClippingBorder rect = items[i];
                if (((Item)rect.Tag).id == id)
                {
                    rect.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                    break;
                }
            }
        }

        /// <summary>
        /// Replaces the image of the first button with the id; its Child is the Image created in
        /// add.
        /// </summary>
        public void setImage(string id, ImageSource image)
        {
            for (int i = 0; i < items.Count; i++)
            {
                ClippingBorder rect = items[i];
                if (((Item)rect.Tag).id == id)
                {
                    ((Image)rect.Child).Source = image;
                    break;
                }
            }
        }

        /// <summary>
        /// Setting scans every item and keeps the last match, so with duplicate ids the later
        /// button wins; an unknown id leaves selection and highlight unchanged, and no event is
        /// raised.
        /// </summary>
        public string selectedID
        {
            get => selected;
            set
            {
                Item selectedItem = null;
                for (int i = 0; i < items.Count; i++)
                {
                    Item item = (Item)items[i].Tag;
                    if (item.id == value)
                    {
                        selectedItem = item;
                    }
                }
                if (selectedItem != null)
                {
                    this.selectedItem = selectedItem;
                    selected = value;
                    highlight(selected);
                }
            }
        }

        public string selectedName
        {
            // Reads the stored Item, which add sets once a first button exists.
            get => selectedItem.name;
        }

        public object selectedData
        {
            get => selectedItem.data;
        }

        /// <summary>
        /// Per-button record kept in the border's Tag; it is also the payload of the drag data
        /// object.
        /// </summary>
        class Item
        {
            public string id;
            public object data;
            public string name;
            public string dragGroup;
            public object dragData;
        }

        private void onMouseDown(object sender, MouseButtonEventArgs e)
        {
            Toolbar.Item item = (Toolbar.Item)getClippingBorder(sender).Tag;
            if (e.ChangedButton == MouseButton.Left)
            {
                // Capture keeps mouse events on this border after the pointer leaves it, so the
                // release reaches onMouseUp for the pressed button.
                Mouse.Capture((IInputElement)sender);
                if (item.dragGroup != "")
                {
                    // Only buttons in a drag group record a start point, so no other button can
                    // start a drag.
                    dragStartPoint = e.GetPosition((IInputElement)null);
                }
            }
        }


        private void onMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A release outside the toolbar only clears capture and drag state; inside, the
            // captured button's item is used even when the release is over another button.
            if (this.IsMouseOver)
            {
                ClippingBorder clippingBorder = getClippingBorder(sender);
                Item item = (Item)clippingBorder.Tag;
                if (e.ChangedButton == MouseButton.Left)
                {
                    selectedID = item.id;
                    fireSelectionEvent(SelectionChanged, item.id, item.data, clippingBorder, e.GetPosition((IInputElement)clippingBorder));
                }
                else if (e.ChangedButton == MouseButton.Right)
                {
                    // A right release raises SpecialSelection without changing the selection.
                    fireSelectionEvent(SpecialSelection, item.id, item.data, clippingBorder, e.GetPosition((IInputElement)clippingBorder));

                }
            }
            // Runs for every release, so capture and the pending drag never outlive the press.
            Mouse.Capture(null);
            dragStartPoint = null;

        }

        private void onMouseMove(object sender, MouseEventArgs e)
        {
            if (dragStartPoint.HasValue)
            {
                // Get the current mouse position
                Point mousePos = e.GetPosition(null);
                // Example: a press at (100, 20) and the pointer now at (96, 27) give diff (4, -7);
                // the drag starts once either absolute value exceeds the system minimum drag
                // distance for its axis.
                Vector diff = dragStartPoint.Value - mousePos;

                if (e.LeftButton == MouseButtonState.Pressed &&
                    (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    // Get the dragged item
                    ClippingBorder rect = getClippingBorder(sender);
                    Item item = (Item)rect.Tag;

                    // The dragged button becomes selected, and SelectionChanged fires before the
                    // drag starts.
                    selectedID = item.id;
                    fireSelectionEvent(SelectionChanged, item.id, item.data, rect, e.GetPosition((IInputElement)rect));

                    dragAndDropActive = true;
                    DataObject data = new DataObject("TOOLBAR_ITEM", item);
                    // DoDragDrop blocks until the drop ends, so the flag stays true for the whole
                    // drag, and both fields are reset afterwards.
                    DragDrop.DoDragDrop(((UIElement)sender), data, DragDropEffects.Copy);
                    dragStartPoint = null;
                    dragAndDropActive = false;
                }
            }
        }


        private void onMouseEnter(object sender, MouseEventArgs e)
        {
            // highlight (select) new item
            Item item = (Item)getClippingBorder(sender).Tag;
            // Highlights without selecting; onMouseLeave later puts the highlight back on the
            // selected button.
            highlight(item.id);
        }


        private void onMouseLeave(object sender, MouseEventArgs e)
        {
            // During a drag the pointer leaves the source button, and skipping the reset keeps it
            // highlighted; otherwise reassigning selected re-highlights the selected button.
            if (!dragAndDropActive)
            {
                // unhighlight (select old item)
                selectedID = selected;
            }
            // The redraw lets OnRender blank the label once the pointer has left the toolbar.
            this.InvalidateVisual();

        }

        private void OnDragEnterOver(object sender, System.Windows.DragEventArgs e)
        {
            // Refuses data without the TOOLBAR_ITEM format and events whose Source is the handling
            // border itself.
            if (!e.Data.GetDataPresent("TOOLBAR_ITEM") || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            Item targetItem = (Item)getClippingBorder(sender).Tag;

            Item sourceItem = (Item)e.Data.GetData("TOOLBAR_ITEM");
            // A different group refuses the drop; a matching group leaves Effects as it came,
            // which lets the Copy through.
            if (targetItem.dragGroup != sourceItem.dragGroup)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void OnDrop(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent("TOOLBAR_ITEM"))
            {
                Item sourceItem = (Item)e.Data.GetData("TOOLBAR_ITEM");
                Item targetItem = (Item)getClippingBorder(sender).Tag;
                // Drag carries both buttons' ids and dragData, and reports the source's group.
                if (Drag != null)
                {
                    DragEventArgs dragEventArgs = new DragEventArgs();
                    dragEventArgs.dragGroup = sourceItem.dragGroup;
                    dragEventArgs.sourceID = sourceItem.id;
                    dragEventArgs.sourceData = sourceItem.dragData;
                    dragEventArgs.targetID = targetItem.id;
                    dragEventArgs.targetData = targetItem.dragData;
                    Drag(this, dragEventArgs);
                }
            }

            // Clears the press position left by a drag that started in this toolbar.
            dragStartPoint = null;
        }


        /// <summary>
        /// The button with the id grows to the toolbar Height, turns white, gets a side and bottom
        /// border and rounded bottom corners; every other button is reset to the plain square, so
        /// an unknown id leaves all of them plain.
        /// </summary>
        private void highlight(string id)
        {
            highlighted = id;
            this.InvalidateVisual();

            for (int i = 0; i < items.Count; i++)
            {
                ClippingBorder rect = items[i];
                if (((Item)rect.Tag).id == id)
                {
                    rect.Background = bgBrushSelected;
                    rect.Height = this.Height;
                    rect.Width = this.Height;
                    rect.BorderThickness = new Thickness(2, 0, 2, 2);
                    rect.CornerRadius = new CornerRadius(0, 0, 20, 20);
                }
                else
                {
                    rect.Background = bgBrush;
                    rect.Height = IMAGE_HEIGHT;
                    rect.Width = IMAGE_HEIGHT;
                    rect.BorderThickness = new Thickness(0);
                    rect.CornerRadius = new CornerRadius(0);
                }
            }
        }

        /// <summary>
        /// Returns the sender as a ClippingBorder, or null for any other type.
        /// </summary>
        private static ClippingBorder getClippingBorder(Object element)
        {
            ClippingBorder rect = null;
            if (element is ClippingBorder)
            {
                rect = (ClippingBorder)element;
            }
            return rect;
        }

        /// <summary>
        /// Positions are whole screen coordinates divided by display scaling, and the item size is
        /// IMAGE_HEIGHT even for the enlarged highlighted button.
        /// </summary>
        public class SelectionEventArgs : EventArgs
        {
            public string selectionID;
            public object selectionData;
            public int clickX;
            public int clickY;
            public int itemX;
            public int itemY;
            public int itemWidth;
            public int itemHeight;
        }

        public class DragEventArgs : EventArgs
        {
            public string dragGroup;
            public string sourceID;
            public object sourceData;
            public string targetID;
            public object targetData;
        }

        private void fireSelectionEvent(EventHandler<SelectionEventArgs> handler, string selectionID, object selectionData, UIElement itemSender, Point clickPos)
        {
            SelectionEventArgs args = new SelectionEventArgs();
            args.selectionID = selectionID;
            args.selectionData = selectionData;
            // Screen pixels are divided by the scaling: if UITool.getDisplayScaling gives 1.5 on
            // both axes, a top-left at (300, 150) becomes itemX 200 and itemY 100.
            Point scale = UITool.getDisplayScaling(itemSender);
            Point absPos = itemSender.PointToScreen(new Point(0, 0));
            args.itemX = (int)(absPos.X / scale.X);
            args.itemY = (int)(absPos.Y / scale.Y);
            args.itemWidth = IMAGE_HEIGHT;
            args.itemHeight = IMAGE_HEIGHT;

            // clickPos is relative to the button, so the sum is the click position: an item at 200
            // and a click 10.7 across give clickX (int)210.7 = 210.
            args.clickX = (int)(args.itemX + clickPos.X);
            args.clickY = (int)(args.itemY + clickPos.Y);

            // The positions are computed even when nobody listens.
            if (handler != null)
            {
                handler(this, args);
            }
        }


    }
}
