/*
 * Single-line label that draws its own text and, when the text is wider than the control, slides
 * it left and right, reversing at each end. A DispatcherTimer only invalidates the visual; each
 * OnRender then advances the offset, reverses at the ends and sets the next tick's interval, so
 * the timer and rendering share the scroll state. Text is the only property whose change redraws
 * at once.
 */
using DalroFen.util;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
namespace DalroFen.component
{
    /**
     * <ScrollingLabel Text="{}{"this is a waaaaay too long text to be drawn fully"}" Width="150" Height="20" />
     */
    public class ScrollingLabel : Canvas
    {
        private string text;

        /// <summary>
        /// Horizontal draw position of the text in pixels, ranging from ScrollOverhang down to
        /// -(overflow + ScrollOverhang).
        /// </summary>
        private double offset;

        DispatcherTimer scrollUpdateTimer;
        /// <summary>
        /// Pixels added to offset per render; its sign gives the direction and flips at each end.
        /// </summary>
        double moveDirection = 1;

        public ScrollingLabel()
        {
            this.ClipToBounds = true;
            // FormattedText needs a font size above 0, so it starts at the system's message font size.
            this.FontSize = SystemFonts.MessageFontSize;
            this.Text = "";
            this.Font = new FontFamily("Segoe UI");

            this.ScrollSpeed = 1;
            this.ScrollOverhang = 5;

            // TimeSpan ticks are 100 ns, so 10000 gives 1 ms between steps and 10000000 a 1 s
            // pause at each turn.
            UpdateTime = 10000;
            UpdateTimeDirectionRevert = 10000000;

            scrollUpdateTimer = new DispatcherTimer();
            scrollUpdateTimer.Tick += new System.EventHandler(scrollTimerTick);
            // The interval is read from UpdateTime once here; OnRender later rewrites it from the
            // properties on each step.
            scrollUpdateTimer.Interval = new System.TimeSpan(UpdateTime);
        }

        private void scrollTimerTick(object sender, System.EventArgs e)
        {
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (Text != null)
            {
                Typeface typeFace = new Typeface(Font, FontStyles.Normal,FontWeight, FontStretches.Normal);
                FormattedText formattedText = new FormattedText(Text, CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeFace, FontSize, Foreground);

                // Scrolling runs only when the text is wider than the control. Otherwise the timer
                // stops and the text is drawn from the left edge.
                if (formattedText.Width > this.ActualWidth)
                {
                    // Overflow to hide; e.g. text 200 wide in a 150-wide control gives d = 50.
                    double d = formattedText.Width - this.ActualWidth;

                    // The first render with overflowing text starts the timer and moves left from
                    // 0.
                    if (!scrollUpdateTimer.IsEnabled)
                    {
                        scrollUpdateTimer.Start();
                        offset = 0;
                        moveDirection = -ScrollSpeed;
                    }
                    else
                    {
                        // Also advances on renders the timer did not cause, such as a resize.
                        offset += moveDirection;
                        // With d = 50, overhang 5 and speed 1, the offset falls to -56, turns,
                        // climbs to 6 and turns again, each turn followed by the long interval.
                        if (offset > ScrollOverhang)
                        {
                            moveDirection = -ScrollSpeed;
                            scrollUpdateTimer.Interval = new System.TimeSpan(UpdateTimeDirectionRevert);
                        }
                        else if (offset < -(d + ScrollOverhang))
                        {
                            moveDirection = ScrollSpeed;
                            scrollUpdateTimer.Interval = new System.TimeSpan(UpdateTimeDirectionRevert);
                        }
                        else
                        {
                            scrollUpdateTimer.Interval = new System.TimeSpan(UpdateTime);
                        }
                    }
                }
                else
                {
                    scrollUpdateTimer.Stop();
                    offset = 0;
                }
                drawingContext.DrawText(formattedText, new Point(this.offset, 0));
            }
        }

        #region font properties

        /// <summary>
        /// Attached property whose callback copies the value into the plain FontWeight property
        /// below, which OnRender reads.
        /// </summary>
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.RegisterAttached("FontWeight", typeof(FontWeight), typeof(ScrollingLabel),
                 new FrameworkPropertyMetadata(
                     FontWeights.Normal,
                     new PropertyChangedCallback(OnFontWeightChanged)));
        private static void OnFontWeightChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollingLabel)(source)).FontWeight = (FontWeight)e.NewValue;
        }


        public string Text
        {
            get { return this.text; }
            set
            {
                this.text = value;
                this.InvalidateVisual();
            }
        }

        public long UpdateTime
        {
            get;
            set;
        }

        public long UpdateTimeDirectionRevert
        {
            get;
            set;
        }

        public double ScrollSpeed
        {
            get;
            set;
        }

        public double ScrollOverhang
        {
            get;
            set;
        }



        /// <summary>
        /// Plain properties: changing them does not redraw, and new values show at the next render.
        /// </summary>
        public Brush Foreground
        {
            get;
            set;
        }

        public double FontSize
        {
            get;
            set;
        }

        public FontWeight FontWeight
        {
            get;
            set;
        }

        public System.Windows.Media.FontFamily Font
        {
            get;
            set;
        }

        #endregion
    }
}
