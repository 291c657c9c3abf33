/*
 * Image-based button built on a clipping border. An inner Image carries a
 * brightness/contrast/gamma shader, and the mouse handlers track three flags (enabled, pressed,
 * highlighted) that applyState turns into what is drawn. For the disabled, pressed, highlighted
 * and default states, applyState either swaps in an image from ImageList by id or, without one,
 * sets the shader to that state's factors and the border background to that state's brush. Changes
 * to dependency properties, to the id setters, to IsEnabled and to the preset setters all lead
 * back into applyState. With HitTestOnlyOpaque, hit testing and highlighting follow the alpha of a
 * Bgra32 copy of the image, so transparent pixels let clicks pass through.
 */
using DalroFen.effect;
using DalroFen.util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Colors = System.Windows.Media.Colors;
using MessageBox = System.Windows.MessageBox;

namespace DalroFen.component
{
    /**
      * <Grid Width="80" Height="80" HorizontalAlignment="Center" VerticalAlignment="Center">
        <image:ImageButton x:Name="image1" Source="./Settings.png" Margin="0,0,0,0" HorizontalAlignment="Center" VerticalAlignment="Center" />
      </Grid>
      */
    public class ImageButton : ClippingBorder
    {
        /// <summary>
        /// Bgra32 copy of the image used for opaque-only hit testing. The Source setter fills it
        /// when HitTestOnlyOpaque is already on; otherwise hitTestOpaque fills it on first use and
        /// does not rebuild it once set.
        /// </summary>
        private BitmapSource hitTestBitmapSource;
        /// <summary>
        /// State flags that applyState reads in priority order: disabled first, then pressed, then
        /// highlighted. isButtonEnabled is this class's own flag and changes only through its
        /// IsEnabled property.
        /// </summary>
        private bool isPressed;
        private bool isHighlighted;
        private bool isButtonEnabled = true;
        private Image image;
        /// <summary>
        /// Last value given to the Source setter, kept apart from image.Source so the default state
        /// can return to it after a state image from ImageList was shown.
        /// </summary>
        private ImageSource source;

        /// <summary>
        /// Raised on mouse up only when the press began on the button and the button is still
        /// highlighted at release.
        /// </summary>
        public event EventHandler<EventArgs> Click;

        /// <summary>
        /// Indexes into ImageList, one per state. -1, like 0, selects no image, so that state falls
        /// back to its shader factors and background brush.
        /// </summary>
        private int imageID = -1;
        private int imageIDHighlighted = -1;
        private int imageIDPressed = -1;
        private int imageIDDisabled = -1;

        /// <summary>
        /// Preset factors that Lighten and Darken copy into the per-state dependency properties.
        /// They are static and writable, so a change affects every button that applies those
        /// presets afterwards.
        /// </summary>
        public static double HIGHLIGHT_LIGHTEN_BRIGHTNESS = 1.2;
        public static double HIGHLIGHT_LIGHTEN_CONTRAST = 1;
        public static double HIGHLIGHT_LIGHTEN_GAMMA = 1.1;

        public static double PRESSED_LIGHTEN_BRIGHTNESS = 1.4;
        public static double PRESSED_LIGHTEN_CONTRAST = 1;
        public static double PRESSED_LIGHTEN_GAMMA = 1.2;

        public static double HIGHLIGHT_DARKEN_BRIGHTNESS = 0.9;
        public static double HIGHLIGHT_DARKEN_CONTRAST = 1;
        public static double HIGHLIGHT_DARKEN_GAMMA = 1;

        public static double PRESSED_DARKEN_BRIGHTNESS = 0.8;
        public static double PRESSED_DARKEN_CONTRAST = 1;
        public static double PRESSED_DARKEN_GAMMA = 1;

        /// <summary>
        /// Press fires when a press starts. UnPress fires only after a completed click, right after
        /// Click, so releasing while not highlighted raises neither.
        /// </summary>
        public event EventHandler<EventArgs> Press;
        public event EventHandler<EventArgs> UnPress;

        /// <summary>
        /// USE_BACKGROUND detaches the shader, so only the state brushes change the look; the other
        /// mode keeps the shader on the image. applyState writes the shader values and brushes in
        /// both modes.
        /// </summary>
        public enum Mode { USE_BACKGROUND, USE_BRIGHTNESS_CONTRAST_GAMMA };
        public static readonly DependencyProperty HighlightModeProperty = DependencyProperty.Register("HighlightMode", typeof(Mode), typeof(ImageButton),
            new FrameworkPropertyMetadata(Mode.USE_BRIGHTNESS_CONTRAST_GAMMA, OnHighlightModeChanged));

        /// <summary>
        /// A single shader instance serves all states; applyState rewrites its three values on
        /// every state change.
        /// </summary>
        private BrightnessContrastGammaEffect effect;

        public ImageButton()
        {
            image = new Image();
            image.VerticalAlignment = VerticalAlignment.Stretch;
            image.HorizontalAlignment = HorizontalAlignment.Stretch;

            this.Child = image;

            this.effect = new BrightnessContrastGammaEffect();
            image.Effect = this.effect;

            this.MouseEnter += new MouseEventHandler(OnMouseEnter);
            this.MouseLeave += new MouseEventHandler(OnMouseLeave);
            this.MouseMove += new MouseEventHandler(OnMouseMove);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseDown);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseUp);
            // Runs before ImageList exists. It does not touch the list, because the default
            // imageID of -1 fails getImage's id > 0 test before the list is read.
            applyState();
            this.HighlightMode = this.HighlightMode; //somehow the apply does not happen for the "first time" the HighlightMode is set. Here we just apply the property...
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(OnEnableChange);

            ImageList = new List<ImageSource>();
            // Placeholder at index 0, so addImage hands out ids from 1. getImage rejects ids below
            // 1, so it never returns this slot.
            ImageList.Add(null);

            //after constructor of parent class is done execute implicit:
            this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            // Runs once more after the values set right after construction, such
                            // as XAML attributes, are in place.
                            applyState();
                        }));
        }


        /// <summary>
        /// Re-applies the current state when the base element's enabled state changes.
        /// </summary>
        private void OnEnableChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.applyState();
        }

        #region interaction

        internal void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (isButtonEnabled)
            {
                // With opaque-only hit testing, the pointer may enter over a transparent pixel.
                // The button then stays unhighlighted until OnMouseMove finds an opaque one.
                if (HitTestOnlyOpaque)
                {
                    Point point = e.GetPosition(this);
                    if (!hitTestOpaque((int)point.X, (int)point.Y))
                        return;
                }
                isHighlighted = true;
                applyState();
            }
        }

        internal void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (isButtonEnabled)
            {
                // Only clears the highlight while enabled; when the button is disabled, the
                // IsEnabled setter has already cleared it.
                isHighlighted = false;
                applyState();
            }
        }

        internal void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Only opaque-only mode re-checks on every move, so the highlight switches on and off
            // as the pointer crosses transparent areas. Otherwise MouseEnter and MouseLeave alone
            // decide it.
            if (isButtonEnabled && HitTestOnlyOpaque)
            {
                Point point = e.GetPosition(this);
                isHighlighted = hitTestOpaque((int)point.X, (int)point.Y);
                applyState();
            }
        }

        internal void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press needs the highlight, so in opaque-only mode a click on a transparent pixel
            // starts nothing. The !isPressed check ignores a second down while a press is active.
            if (isButtonEnabled && isHighlighted && !isPressed)
            {
                // Capture makes a release outside the button's bounds still reach OnMouseUp, which
                // clears isPressed.
                this.CaptureMouse();
                this.isPressed = true;
                this.applyState();
                if (Press != null)
                    Press(this, e);
            }
        }

        internal void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A press that began before the button was disabled still ends here, so capture is
            // released; disabling cleared isHighlighted, so no Click follows.
            if (isButtonEnabled || isPressed)
            {
                this.ReleaseMouseCapture();
                // Click comes before UnPress, and both need the highlight still set. In
                // opaque-only mode, OnMouseMove clears the highlight when the pointer leaves
                // opaque pixels, even while captured.
                if (isHighlighted && isPressed)
                {
                    if (Click != null)
                        Click(this, e);
                    if (UnPress != null)
                        UnPress(this, e);
                }

                // Reset even when no Click fired, so a release outside the button still ends the
                // pressed look.
                isPressed = false;
                applyState();
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Hides the base element's IsEnabled behind a separate flag that the handlers and
        /// applyState read.
        /// </summary>
        public bool IsEnabled
        {
            get { return isButtonEnabled; }
            set
            {
                this.isButtonEnabled = value;
                // Re-enabling while the pointer is over the button restores the highlight at once,
                // without waiting for MouseEnter and without the opaque-pixel test.
                if (!value) this.isHighlighted = false;
                else if (this.IsMouseOver) this.isHighlighted = true;
                applyState();
            }
        }

        public ImageSource Source
        {
            get
            {
                // Returns what the inner image shows now. This can be a state image from ImageList
                // rather than the value last assigned.
                return image.Source;
            }
            set
            {
                // Shown at once regardless of the current state; the next applyState may replace
                // it with a state image.
                image.Source = source = value;

                // The hit-test copy is rebuilt only while HitTestOnlyOpaque is on; otherwise
                // hitTestOpaque builds it on first use.
                if (this.HitTestOnlyOpaque)
                {
                    if (value is BitmapSource)
                    {
                        // Converted to Bgra32 so that byte 3 of each pixel is alpha for
                        // hitTestOpaque.
                        this.hitTestBitmapSource = new FormatConvertedBitmap((BitmapSource)value, PixelFormats.Bgra32, null, 0);
                    }
                    else if (value is DrawingImage)
                    {
                        this.hitTestBitmapSource = UITool.drawingImage2BitmapSource((DrawingImage)value, 96);
                    }
                }
            }
        }

        public System.Windows.Media.Stretch Stretch
        {
            get
            {
                return image.Stretch;
            }
            set
            {
                image.Stretch = value;
            }
        }

        public Mode HighlightMode
        {
            get { return (Mode)GetValue(HighlightModeProperty); }
            set { SetValue(HighlightModeProperty, value); }
        }

        #endregion

        #region image index based

        /// <summary>
        /// Lookup table for the ImageID properties. Index 0 is a null placeholder added by the
        /// constructor, so a replacement list needs a slot 0 for the ids to line up.
        /// </summary>
        public List<ImageSource> ImageList
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the index the image lands at, e.g. 1 for the first call on a new button, since
        /// slot 0 is taken.
        /// </summary>
        public int addImage(ImageSource image)
        {
            int id = ImageList.Count;
            ImageList.Add(image);
            return id;
        }

        public ImageSource getImage(int id)
        {
            // Ids of 0, below 0 or past the end give null, which applyState treats as no state
            // image.
            if (id > 0 && id < ImageList.Count)
                return ImageList[id];
            else
                return null;
        }

        /// <summary>
        /// Each id setter re-runs applyState, so a change shows at once if that state is current.
        /// </summary>
        public int ImageID
        {
            get
            {
                return imageID;
            }
            set
            {
                this.imageID = value;
                applyState();
            }
        }

        public int ImageIDHighlighted
        {
            get
            {
                return imageIDHighlighted;
            }
            set
            {
                this.imageIDHighlighted = value;
                applyState();
            }
        }

        public int ImageIDPressed
        {
            get
            {
                return imageIDPressed;
            }
            set
            {
                this.imageIDPressed = value;
                applyState();
            }
        }

        public int ImageIDDisabled
        {
            get
            {
                return imageIDDisabled;
            }
            set
            {
                this.imageIDDisabled = value;
                applyState();
            }
        }

        #endregion

        #region color based

        /// <summary>
        /// Hides the base Background with a plain property that nothing here reads. applyState
        /// writes base.Background from the four state brushes instead.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] //hide in the visual studio property window, since information are provided via the brightness and contrast properties
        new public Brush Background { get; set; }

        /// <summary>
        /// Per-state brushes. Null means that state does not touch base.Background, which keeps the
        /// brush an earlier state set. Each change re-runs applyState.
        /// </summary>
        public static readonly DependencyProperty BackgroundDefaultProperty = DependencyProperty.Register("BackgroundDefault", typeof(Brush), typeof(ImageButton),
                new FrameworkPropertyMetadata((Brush)null,
                new PropertyChangedCallback(OnPropertyChanged)));

        [System.ComponentModel.TypeConverter(typeof(BrushConverter))]
        public Brush BackgroundDefault
        {
            get
            {
                return (Brush)GetValue(BackgroundDefaultProperty);
            }
            set
            {
                SetValue(BackgroundDefaultProperty, value);
            }
        }

        public static readonly DependencyProperty BackgroundDisabledProperty = DependencyProperty.Register("BackgroundDisabled", typeof(Brush), typeof(ImageButton),
                new FrameworkPropertyMetadata((Brush)null,
                new PropertyChangedCallback(OnPropertyChanged)));

        [System.ComponentModel.TypeConverter(typeof(BrushConverter))]
        public Brush BackgroundDisabled
        {
            get
            {
                return (Brush)GetValue(BackgroundDisabledProperty);
            }
            set
            {
                SetValue(BackgroundDisabledProperty, value);
            }
        }
        public static readonly DependencyProperty BackgroundPressedProperty = DependencyProperty.Register("BackgroundPressed", typeof(Brush), typeof(ImageButton),
                new FrameworkPropertyMetadata((Brush)null,
                new PropertyChangedCallback(OnPropertyChanged)));

        [System.ComponentModel.TypeConverter(typeof(BrushConverter))]
        public Brush BackgroundPressed
        {
            get
            {
                return (Brush)GetValue(BackgroundPressedProperty);
            }
            set
            {
                SetValue(BackgroundPressedProperty, value);
            }
        }

        public static readonly DependencyProperty BackgroundHighlightedProperty = DependencyProperty.Register("BackgroundHighlighted", typeof(Brush), typeof(ImageButton),
                new FrameworkPropertyMetadata((Brush)null,
                new PropertyChangedCallback(OnPropertyChanged)));

        [System.ComponentModel.TypeConverter(typeof(BrushConverter))]
        public Brush BackgroundHighlighted
        {
            get
            {
                return (Brush)GetValue(BackgroundHighlightedProperty);
            }
            set
            {
                SetValue(BackgroundHighlightedProperty, value);
            }
        }

        #endregion
        #region image modification based

        /// <summary>
        /// Per-state shader factors with default 1, the same values the default state uses. They
        /// apply only when that state has no image id, and each change re-runs applyState through
        /// OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty HighlightBrightnessProperty = DependencyProperty.Register("HighlightBrightness", typeof(double), typeof(ImageButton),
                new FrameworkPropertyMetadata(1D, //DEFAULT VALUE
                new PropertyChangedCallback(OnPropertyChanged)));

        public double HighlightBrightness
        {
            get { return (double)GetValue(HighlightBrightnessProperty); }
            set { SetValue(HighlightBrightnessProperty, value); }
        }

        public static readonly DependencyProperty HighlightContrastProperty = DependencyProperty.Register("HighlightContrast", typeof(double), typeof(ImageButton),
                new FrameworkPropertyMetadata(1D, //DEFAULT VALUE
                new PropertyChangedCallback(OnPropertyChanged)));

        public double HighlightContrast
        {
            get { return (double)GetValue(HighlightContrastProperty); }
            set { SetValue(HighlightContrastProperty, value); }
        }

        public static readonly DependencyProperty HighlightGammaProperty = DependencyProperty.Register("HighlightGamma", typeof(double), typeof(ImageButton),
                new FrameworkPropertyMetadata(1D, //DEFAULT VALUE
                new PropertyChangedCallback(OnPropertyChanged)));

        public double HighlightGamma
        {
            get { return (double)GetValue(HighlightGammaProperty); }
            set { SetValue(HighlightGammaProperty, value); }
        }

        public static readonly DependencyProperty PressedBrightnessProperty = DependencyProperty.Register("PressedBrightness", typeof(double), typeof(ImageButton),
                new FrameworkPropertyMetadata(1D, //DEFAULT VALUE
                new PropertyChangedCallback(OnPropertyChanged)));

        public double PressedBrightness
        {
            get { return (double)GetValue(PressedBrightnessProperty); }
            set { SetValue(PressedBrightnessProperty, value); }
        }

        public static readonly DependencyProperty PressedContrastProperty = DependencyProperty.Register("PressedContrast", typeof(double), typeof(ImageButton),
                new FrameworkPropertyMetadata(1D, //DEFAULT VALUE
                new PropertyChangedCallback(OnPropertyChanged)));

        public double PressedContrast
        {
            get { return (double)GetValue(PressedContrastProperty); }
            set { SetValue(PressedContrastProperty, value); }
        }

        public static readonly DependencyProperty PressedGammaProperty = DependencyProperty.Register("PressedGamma", typeof(double), typeof(ImageButton),
                new FrameworkPropertyMetadata(1D, //DEFAULT VALUE
                new PropertyChangedCallback(OnPropertyChanged)));

        public double PressedGamma
        {
            get { return (double)GetValue(PressedGammaProperty); }
            set { SetValue(PressedGammaProperty, value); }
        }

        public static readonly DependencyProperty DisabledBrightnessProperty = DependencyProperty.Register("DisabledBrightness", typeof(double), typeof(ImageButton),
                new FrameworkPropertyMetadata(1D, //DEFAULT VALUE
                new PropertyChangedCallback(OnPropertyChanged)));

        public double DisabledBrightness
        {
            get { return (double)GetValue(DisabledBrightnessProperty); }
            set { SetValue(DisabledBrightnessProperty, value); }
        }

        public static readonly DependencyProperty DisabledContrastProperty = DependencyProperty.Register("DisabledContrast", typeof(double), typeof(ImageButton),
                new FrameworkPropertyMetadata(1D, //DEFAULT VALUE
                new PropertyChangedCallback(OnPropertyChanged)));

        public double DisabledContrast
        {
            get { return (double)GetValue(DisabledContrastProperty); }
            set { SetValue(DisabledContrastProperty, value); }
        }

        public static readonly DependencyProperty DisabledGammaProperty = DependencyProperty.Register("DisabledGamma", typeof(double), typeof(ImageButton),
                new FrameworkPropertyMetadata(1D, //DEFAULT VALUE
                new PropertyChangedCallback(OnPropertyChanged)));

        public double DisabledGamma
        {
            get { return (double)GetValue(DisabledGammaProperty); }
            set { SetValue(DisabledGammaProperty, value); }
        }

        private static void OnHighlightModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageButton button = (ImageButton)d;
            // USE_BACKGROUND removes the shader from the image, which carries it since the
            // constructor.
            if (button.HighlightMode == Mode.USE_BACKGROUND)
                button.image.Effect = null;
            else
                button.image.Effect = button.effect;
        }

        /// <summary>
        /// Write-only preset: reading always gives false, and assigning false does nothing.
        /// Assigning true copies the darken presets into highlight and pressed, and the pressed
        /// lighten presets into disabled. Each assignment already runs applyState through
        /// OnPropertyChanged.
        /// </summary>
        public bool Darken
        {
            get { return false; }
            set
            {
                if (!value)
                    return;
                HighlightBrightness = HIGHLIGHT_DARKEN_BRIGHTNESS;
                HighlightContrast = HIGHLIGHT_DARKEN_CONTRAST;
                HighlightGamma = HIGHLIGHT_DARKEN_GAMMA;
                PressedBrightness = PRESSED_DARKEN_BRIGHTNESS;
                PressedContrast = PRESSED_DARKEN_CONTRAST;
                PressedGamma = PRESSED_DARKEN_GAMMA;
                DisabledBrightness = PRESSED_LIGHTEN_BRIGHTNESS;
                DisabledContrast = PRESSED_LIGHTEN_CONTRAST;
                DisabledGamma = PRESSED_LIGHTEN_GAMMA;
                this.applyState();
            }
        }

        /// <summary>
        /// Mirror of Darken: it copies the lighten presets into highlight and pressed, and the
        /// pressed darken presets into disabled.
        /// </summary>
        public bool Lighten
        {
            get { return false; }
            set
            {
                if (!value)
                    return;
                HighlightBrightness = HIGHLIGHT_LIGHTEN_BRIGHTNESS;
                HighlightContrast = HIGHLIGHT_LIGHTEN_CONTRAST;
                HighlightGamma = HIGHLIGHT_LIGHTEN_GAMMA;
                PressedBrightness = PRESSED_LIGHTEN_BRIGHTNESS;
                PressedContrast = PRESSED_LIGHTEN_CONTRAST;
                PressedGamma = PRESSED_LIGHTEN_GAMMA;
                DisabledBrightness = PRESSED_DARKEN_BRIGHTNESS;
                DisabledContrast = PRESSED_DARKEN_CONTRAST;
                DisabledGamma = PRESSED_DARKEN_GAMMA;
                this.applyState();
            }
        }

        #endregion

        /// <summary>
        /// When true, hit testing, highlight and pressing follow the alpha of the image's pixels.
        /// Set it before Source to have the copy built in the Source setter.
        /// </summary>
        public bool HitTestOnlyOpaque
        {
            get;
            set;
        }


        #region image setter



        //to have an alloc-free way to adjust these parameters at runtime, so that this.applyState is called only "once"
        public void setHighlight(double brightness, double contrast, double alpha)
        {
            HighlightBrightness = brightness;
            HighlightContrast = contrast;
            // The parameter named alpha is stored as the gamma factor.
            HighlightGamma = alpha;
            applyState();
        }

        public void setPressed(double brightness, double contrast, double alpha)
        {
            PressedBrightness = brightness;
            PressedContrast = contrast;
            // As in setHighlight, alpha becomes the gamma factor.
            PressedGamma = alpha;
            applyState();
        }

        public void setDisabled(double brightness, double contrast, double alpha)
        {
            DisabledBrightness = brightness;
            DisabledContrast = contrast;
            DisabledGamma = alpha;
            applyState();
        }

        #endregion

        /// <summary>
        /// Shared callback for the brush and factor properties: any change re-applies the current
        /// state.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageButton)d).applyState();
        }

        /// <summary>
        /// Defers applyState to a later dispatcher turn instead of running it now.
        /// </summary>
        private void applyStateLater()
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                applyState();
            }));
        }

        /// <summary>
        /// Picks one state in priority order: disabled, pressed, highlighted, default. E.g. with
        /// the button both pressed and highlighted, only the pressed branch runs. A state image
        /// from ImageList wins over shader and brush; the shader is then set to 1 for all three
        /// factors, as in the default state.
        /// </summary>
        private void applyState()
        {
            if (!isButtonEnabled)
            {
                ImageSource imageSrc = getImage(imageIDDisabled);
                if (imageSrc == null)
                {
                    this.effect.Brightness = DisabledBrightness;
                    this.effect.Contrast = DisabledContrast;
                    this.effect.Gamma = DisabledGamma;
                    if (this.BackgroundDisabled != null)
                        base.Background = this.BackgroundDisabled;
                }
                else
                {
                    this.effect.Brightness = 1D;
                    this.effect.Contrast = 1D;
                    this.effect.Gamma = 1D;
                    // A state image leaves base.Background as it is, so any brush from an earlier
                    // state stays.
                    this.image.Source = imageSrc;
                }
            }
            else if (this.isPressed)
            {
                ImageSource imageSrc = getImage(imageIDPressed);
                // Only the default branch restores the Source image. Without a pressed image, the
                // inner image keeps whatever an earlier branch put there.
                if (imageSrc == null)
                {
                    if (this.BackgroundPressed != null)
                        base.Background = this.BackgroundPressed;
                    this.effect.Brightness = PressedBrightness;
                    this.effect.Contrast = PressedContrast;
                    this.effect.Gamma = PressedGamma;
                }
                else
                {
                    //correct eventual above assignment of effect-params
                    this.effect.Brightness = 1D;
                    this.effect.Contrast = 1D;
                    this.effect.Gamma = 1D;
                    this.image.Source = imageSrc;
                }

            }
            else if (this.isHighlighted)
            {
                ImageSource imageSrc = getImage(imageIDHighlighted);
                if (imageSrc == null)
                {
                    if (this.BackgroundHighlighted != null)
                        base.Background = this.BackgroundHighlighted;
                    this.effect.Brightness = HighlightBrightness;
                    this.effect.Contrast = HighlightContrast;
                    this.effect.Gamma = HighlightGamma;
                }
                else
                {
                    //correct eventual above assignment of effect-params
                    this.effect.Brightness = 1D;
                    this.effect.Contrast = 1D;
                    this.effect.Gamma = 1D;
                    this.image.Source = imageSrc;
                }
            }
            else
            {
                ImageSource imageSrc = getImage(imageID);
                // With no default image, the image set through Source is shown again.
                if (imageSrc == null)
                {
                    this.image.Source = source;
                    if (this.BackgroundDefault != null)
                        base.Background = this.BackgroundDefault;
                    this.effect.Brightness = 1D;
                    this.effect.Contrast = 1D;
                    this.effect.Gamma = 1D;
                }
                else
                {
                    //correct eventual above assignment of effect-params
                    this.effect.Brightness = 1D;
                    this.effect.Contrast = 1D;
                    this.effect.Gamma = 1D;
                    this.image.Source = imageSrc;
                }
            }
        }

        #region hit test specific overrides

        /// <summary>
        /// In opaque-only mode, a transparent pixel returns null, so WPF treats the point as
        /// missing this element and mouse input goes to what lies beneath.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            if (HitTestOnlyOpaque)
            {
                if (!this.hitTestOpaque((int)(hitTestParameters.HitPoint.X), (int)(hitTestParameters.HitPoint.Y)))
                    return null;
                else
                    return new PointHitTestResult(this, hitTestParameters.HitPoint);
            }
            else
            {
                return base.HitTestCore(hitTestParameters);
            }
        }

        /// <summary>
        /// Maps a point in control coordinates onto the bitmap by scaling with ActualWidth and
        /// ActualHeight, so the test matches the drawn image only when the image fills the control.
        /// </summary>
        protected bool hitTestOpaque(int xx, int yy)
        {
            // Falls back to the current Source when the Source setter ran before HitTestOnlyOpaque
            // was set and cached nothing. Any source other than a BitmapSource or DrawingImage,
            // including a null Source, is no hit.
            if (hitTestBitmapSource == null)
            {
                if (Source is BitmapSource)
                {
                    this.hitTestBitmapSource = new FormatConvertedBitmap((BitmapSource)Source, PixelFormats.Bgra32, null, 0);
                }
                else if (Source is DrawingImage)
                {
                    this.hitTestBitmapSource = UITool.drawingImage2BitmapSource((DrawingImage)Source, 96);
                }
                else
                {
                    return false;
                }
            }

            // E.g. an 80-wide control over a 160-pixel bitmap maps x = 40 to px = 80.
            int px = (int)((xx / this.ActualWidth) * this.hitTestBitmapSource.PixelWidth);
            int py = (int)((yy / this.ActualHeight) * this.hitTestBitmapSource.PixelHeight);
            // Points outside the bitmap, such as pointer positions outside the control during
            // capture, count as no hit.
            if (px < 0 || px >= hitTestBitmapSource.PixelWidth || py < 0 || py >= hitTestBitmapSource.PixelHeight)
                return false;
            // Four bytes read in one row of stride 4. Byte 3 is alpha, since a bitmap Source is
            // converted to Bgra32 when it is cached.
            byte[] result = new byte[4];
            hitTestBitmapSource.CopyPixels(new Int32Rect(px, py, 1, 1), result, 4, 0);
            // Pixels with alpha below 10 out of 255 count as transparent.
            if (result[3] < 10)
                return false;
            return true;
        }

        #endregion
    }
}
