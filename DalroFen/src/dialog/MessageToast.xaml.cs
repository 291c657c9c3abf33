/*
 * Shows a short colored message near an owner window and closes it after three seconds, when the
 * DispatcherTimer's Tick calls onTimerClose. The owner's move and resize events run OnActivated,
 * which scales the toast once and centers it across the owner. The handler on Closed removes those
 * subscriptions.
 */
using DalroFen.component;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Threading;
using DalroFen.util;

namespace DalroFen.dialog
{
    /// <summary>
    /// MessageToast.xaml 的交互逻辑
    /// </summary>
    public partial class MessageToast : Window
    {
        /// <summary>
        /// Picks red when error is true and green otherwise, then passes the color to the other
        /// constructor.
        /// </summary>
        public MessageToast(string toastText, Window owner, bool error = false) : this(toastText, owner, error ? Color.FromRgb(240, 40, 50) : Color.FromRgb(80, 160, 70)) { }

        public MessageToast(string toastText, Window owner, Color background)
        {
            InitializeComponent();
            root.Background = new SolidColorBrush(background);
            text.Content = toastText;
            // The label's font grows by the shared SCALE factor. For example, 12 becomes 15 at a
            // SCALE of 1.25.
            text.FontSize *= VALLATECControlManager.SCALE;
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0,0,3);
            timer.Tick += new EventHandler(onTimerClose);
            timer.Start();
            Owner = owner;
            // The owner's events are subscribed without a null check, so a non-null owner is a
            // precondition.
            owner.LocationChanged += OnActivated;
            owner.SizeChanged += OnActivated;
            // Once closed, the toast stops following the owner.
            Closed += (sender, e) => { owner.LocationChanged -= OnActivated; owner.SizeChanged -= OnActivated; };
        }

        private void OnActivated(object sender, EventArgs e)
        {
            // The size grows by the scale only once; later calls, such as the owner moving, only
            // place the toast again.
            if (!(root.RenderTransform is ScaleTransform))
            {
                ScaleTransform tf = new ScaleTransform(VALLATECControlManager.SCALE, VALLATECControlManager.SCALE, 0, 0);
                root.RenderTransform = tf;
                // A render transform does not change layout size, so the window is enlarged to fit
                // the scaled content. An ActualWidth of 200 at a SCALE of 1.25 gives a Width of
                // 250.
                Width = ActualWidth * VALLATECControlManager.SCALE;
                Height = ActualHeight * VALLATECControlManager.SCALE;
            }
            UpdateLayout();
            if (Owner != null)
            {
                Point scale = UITool.getDisplayScaling(Owner);
                Point myLocation = Owner.PointToScreen(new Point(0, 0));
                // The owner's screen origin is divided by the display scaling and the toast is
                // then centered. With an origin x of 300 and a scaling of 1.5 that gives 200;
                // adding half of an 800-wide owner (400) and subtracting half of a 250-wide toast
                // (125) gives a Left of 475.
                Left = myLocation.X / scale.X + Owner.ActualWidth / 2 - ActualWidth / 2;
                Top = myLocation.Y / scale.Y + 150;
            }
        }

        public void onTimerClose(object sender, EventArgs args)
        {
            this.Close();
        }
    }
}
