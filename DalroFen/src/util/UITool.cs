using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Controls;
using DalroFen.component.data;
using System.ComponentModel;
using System.Windows.Documents;
using System.Xml;
using System.Windows.Markup;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Drawing;
using System.Threading;
using System.Windows.Input;
using Image = System.Windows.Controls.Image;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using FontFamily = System.Windows.Media.FontFamily;
using FontStyle = System.Windows.FontStyle;

namespace DalroFen.util
{
    /// <summary>
    /// Most members create WPF elements or pump messages, so they must run on an STA thread that
    /// owns a dispatcher.
    /// </summary>
    [Serializable]
    public class UITool
    {
        /// <summary>
        /// Does the current element live inside the XAML Designer in VisualStudio?
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static bool isInDesigner(DependencyObject element)
        {
            return DesignerProperties.GetIsInDesignMode(element);
        }

        /// <summary>
        /// Maps a number x that is within the min/max range to a new min/max range
        /// </summary>
        /// <param name="x"></param>
        /// <param name="in_min"></param>
        /// <param name="in_max"></param>
        /// <param name="out_min"></param>
        /// <param name="out_max"></param>
        /// <returns></returns>
        public static double map(double x, double in_min, double in_max, double out_min, double out_max)
        {
            // The mapping is linear and not clamped: x=5 from 0..10 to 0..100 gives 50, and x=15
            // gives 150. Equal in_min and in_max divide by zero and give infinity or NaN.
            return (x - in_min) * (out_max - out_min) / (in_max - in_min) + out_min;
        }

        /// <summary>
        /// Maps a number x that is within the min/max range to a new min/max range
        /// </summary>
        /// <param name="x"></param>
        /// <param name="in_min"></param>
        /// <param name="in_max"></param>
        /// <param name="out_min"></param>
        /// <param name="out_max"></param>
        /// <returns></returns>
        public static int map(int x, int in_min, int in_max, int out_min, int out_max)
        {
            // The cast truncates toward zero: map(1, 0, 3, 0, 10) gives 3.33, which is returned as
            // 3.
            return (int)map((double)x, (double)in_min, (double)in_max, (double)out_min, (double)out_max);
        }

        /// <summary>
        /// Creates a tooltip Control. If text is null an empty string, will return null.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="maxWidth"></param>
        /// <returns></returns>
        public static ToolTip createTooltip(string text, string header = "", string footer = "", int maxWidth = 220)
        {
            ToolTip tip = null;
            // Null or empty text returns null. header and footer are only compared with "", so a
            // null one still adds a line holding just the line break.
            if (text != null && text != "")
            {
                tip = new ToolTip();
                var stack = new StackPanel();
                stack.Orientation = Orientation.Vertical;

                TextBlock main, footerTxt;
                Border border;
                if (header != "")
                {
                    // The trailing "\r" leaves a blank line between header and text; the footer
                    // gets a leading one.
                    var headerTxt = new TextBlock(new Bold(new Run(header + "\r")));
                    headerTxt.TextWrapping = System.Windows.TextWrapping.Wrap;
                    // Font sizes follow VALLATECControlManager.SCALE, so at 1.25 this is 18.
                    headerTxt.FontSize = 14.4 * VALLATECControlManager.SCALE;
                    stack.Children.Add(headerTxt);
                }

                main = new TextBlock(new Run(text));
                main.TextWrapping = System.Windows.TextWrapping.Wrap;
                main.FontSize = 14.4 * VALLATECControlManager.SCALE;
                // The margin of 10 exceeds the corner radius of 9, which keeps text off the
                // rounded corners.
                stack.Margin = new Thickness(10);
                stack.Children.Add(main);

                if (footer != "")
                {
                    footerTxt = new TextBlock(new Bold(new Run("\r" + footer)));
                    footerTxt.TextWrapping = System.Windows.TextWrapping.Wrap;
                    footerTxt.FontSize = 14.4 * VALLATECControlManager.SCALE;
                    footerTxt.FontStyle = FontStyles.Italic;
                    footerTxt.Foreground = new SolidColorBrush(Colors.Gray);
                    stack.Children.Add(footerTxt);
                }

                border = new Border();
                border.BorderBrush = Brushes.Gray;
                border.Background = Brushes.White;
                border.BorderThickness = new Thickness(1);
                border.CornerRadius = new CornerRadius(9);
                border.Child = stack;

                tip.Content = border;
                // MaxWidth bounds the width, which is what makes the TextBlocks wrap; at 220,
                // longer text breaks into lines.
                tip.MaxWidth = maxWidth;
                //remove the tooltip border
                tip.BorderBrush = null;
                // Clearing the tooltip's own background and brush leaves only the rounded Border
                // visible.
                tip.Background = null;
            }
            return tip;
        }

        /// <summary>
        /// Returns true if element is part of the parent's chain
        /// </summary>
        /// <param name="parentElement"></param>
        /// <param name="childElement"></param>
        /// <returns></returns>
        public static bool isChildOf(FrameworkElement parentElement, FrameworkElement childElement)
        {
            // The walk starts at childElement itself, so an element counts as a child of itself.
            // It follows logical parents and returns false at the first parent that is not a
            // FrameworkElement.
            for (FrameworkElement parent = childElement; parent != null; parent = parent.Parent as FrameworkElement)
            {
                if (parentElement.Equals(parent)) return true;
            }
            return false;
        }

        /// <summary>
        /// Locates a control visually using VisualTreeHelper. If not found, returns null;
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="child"></param>
        /// <returns></returns>
        public static T findParent<T>(DependencyObject child)
          where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            // Only ancestors are tested, never child itself, and the nearest matching ancestor
            // wins.
            if (parent != null) return parent;

            return findParent<T>(parentObject);
        }

        /// <summary>
        /// Locates a control visually using LogicalTreeHelper. If control is the Window based control,
        /// the entire visual tree is searched for a given type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="depObj"></param>
        /// <returns></returns>
        public static IEnumerable<T> findLogicalChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                // The walk is depth-first, with each parent before its descendants. depObj itself
                // is never yielded, and children that are not DependencyObjects, such as plain
                // strings, are skipped. Results come lazily, and a null depObj yields nothing.
                foreach (var type in LogicalTreeHelper.GetChildren(depObj))
                {
                    if (type is DependencyObject)
                    {
                        DependencyObject child = (DependencyObject)type;
                        if (child is T)
                        {
                            yield return (T)child;
                        }
                        foreach (T childOfChild in findLogicalChildren<T>(child)) yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Locates a control visually using LogicalTreeHelper. If control is the Window based control,
        /// the entire visual tree is searched for a given type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="depObj"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static T findLogicalChildrenWithTag<T>(DependencyObject depObj, string tag) where T : DependencyObject
        {
            foreach (T item in findLogicalChildren<T>(depObj))
            {
                if (item is FrameworkElement)
                {
                    FrameworkElement e = (FrameworkElement)(object)item;
                    // Returns the first match in depth-first order. Tag is compared through
                    // ToString, so an int tag of 5 matches "5".
                    if (e.Tag != null && e.Tag.ToString() == tag) return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Locates a control visually using LogicalTreeHelper. If control is the Window based control,
        /// the entire visual tree is searched for a given type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="depObj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static T findLogicalChildrenWithName<T>(DependencyObject depObj, string name) where T : DependencyObject
        {
            foreach (T item in findLogicalChildren<T>(depObj))
            {
                // Name defaults to an empty string, so an empty name matches the first unnamed
                // element.
                if (item is FrameworkElement && ((FrameworkElement)(object)item).Name == name) return item;
            }
            return null;
        }

        /// <summary>
        /// Locates a control visually using LogicalTreeHelper. If control is the Window based control,
        /// the entire visual tree is searched for a given type that is a data component
        /// </summary>
        /// <param name="depObj"></param>
        /// <returns></returns>
        public static IEnumerable<IDataComponent> findDataComponents(DependencyObject depObj)
        {
            // The results are collected into a list, so the tree is walked once at call time,
            // unlike the lazy findLogicalChildren.
            List<IDataComponent> components = new List<IDataComponent>();
            foreach (DependencyObject dep in findLogicalChildren<DependencyObject>(depObj))
            {
                if (dep is IDataComponent) components.Add((IDataComponent)dep);
            }
            return components;
        }

        public static Point getDisplayScaling(Visual visual)
        {
            // 1 means no scaling. It is kept when the visual is not shown yet or the lookup
            // throws. At 144 DPI, M11 and M22 are 1.5.
            double dpiX = 1;
            double dpiY = 1;

            try
            {
                PresentationSource source = PresentationSource.FromVisual(visual);
                if (source != null)
                {
                    dpiX = source.CompositionTarget.TransformToDevice.M11;
                    dpiY = source.CompositionTarget.TransformToDevice.M22;
                }
            }
            catch { }
            return new Point(dpiX, dpiY);
        }

        public static Point realPixelsToWpf(Window w, Point p)
        {
            // The window must already be shown, because before that it has no presentation source.
            var source = PresentationSource.FromVisual(w);

            // Divides by the display scale: at 1.5, device point (300, 150) becomes (200, 100).
            var wpfpoint = source.CompositionTarget.TransformFromDevice.Transform(p);
            return wpfpoint;
        }

        public static Size measureString(string text,FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize)
        {
            var formattedText = new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new Typeface(fontFamily,
                             fontStyle,
                             fontWeight,
                             fontStretch),
                fontSize,
                Brushes.Black);

            // Width leaves out trailing spaces, and Height is the line height of the font.
            return new Size(formattedText.Width, formattedText.Height);
        }

        /// <summary>
        /// Returns a string's font-related size, when a control is supplied holding font-specific data.
        /// This allows WPF controls to determine text size to center content inside button text.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private Size measureString(Control element, string text)
        {
            return measureString(text, element.FontFamily, element.FontStyle, element.FontWeight, element.FontStretch, element.FontSize);
        }

        /// <summary>
        /// Bumps up/down the color's intensity in a gamma value.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="gamma"></param>
        /// <returns></returns>
        public static Color gammaColor(Color color, double gamma)
        {
            Color c;
            c = new Color();
            // This is a linear scale of each channel, capped at 255 and truncated: R 200 at 1.5
            // gives 255, and R 101 at 0.5 gives 50.
            var r = Math.Min((double)((int)color.R * gamma), 255);
            var g = Math.Min((double)((int)color.G * gamma), 255);
            var b = Math.Min((double)((int)color.B * gamma), 255);

            // A new Color starts with alpha 0, so the source alpha has to be copied or the result
            // would be fully transparent.
            c.A = (byte)color.A;
            c.R = (byte)r;
            c.G = (byte)g;
            c.B = (byte)b;
            return c;
        }

        /// <summary>
        /// Bumps up/down the color's intensity in a gamma value.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="gamma"></param>
        /// <returns></returns>
        public static System.Drawing.Color gammaColor(System.Drawing.Color color, double gamma)
        {
            var r = Math.Min(color.R * gamma, 255);
            var g = Math.Min(color.G * gamma, 255);
            var b = Math.Min(color.B * gamma, 255);
            // FromArgb rejects channels below 0, so gamma must not be negative. Alpha passes
            // through unchanged.
            return System.Drawing.Color.FromArgb(color.A, (int)r, (int)g, (int)b);
        }

        /// <summary>
        /// Casts a BitmapSource to a Bitmap
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <returns></returns>
        public static Bitmap convertToBitmap(BitmapSource bitmapSource)
        {
            // convert image format
            int width = bitmapSource.PixelWidth;
            int height = bitmapSource.PixelHeight;
            // Bytes per row, with bits per pixel rounded up to whole bytes: 100 pixels at 32 bpp
            // give 400, and at 24 bpp give 300.
            int stride = width * ((bitmapSource.Format.BitsPerPixel + 7) / 8);

            IntPtr ptr = Marshal.AllocHGlobal(height * stride);
            bitmapSource.CopyPixels(new System.Windows.Int32Rect(0, 0, width, height), ptr, height * stride, stride);

            // The Bitmap wraps the unmanaged block at ptr without copying it, so a copy is returned
            // and the block freed. Pixels are read as 32bpp premultiplied ARGB whatever the source
            // format is, so only a Pbgra32 source keeps its colours and layout.
            Bitmap bitmap;
            using (var wrapped = new System.Drawing.Bitmap(width, height, stride, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, ptr))
                bitmap = new Bitmap(wrapped);
            Marshal.FreeHGlobal(ptr);
            return bitmap;
        }

        /// <summary>
        /// Casts a Bitmap to a BitmapImage
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static BitmapImage convertToBitmapImage(Bitmap bitmap)
        {
            var memory = new MemoryStream();
            bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
            // Rewinds past the bytes Save just wrote; otherwise the decoder starts at the end of
            // the stream.
            memory.Position = 0;
            var bitmapimage = new BitmapImage();
            bitmapimage.BeginInit();
            bitmapimage.StreamSource = memory;
            // Without OnLoad the image may still read from this stream after EndInit, so the
            // stream is not disposed here.
            bitmapimage.EndInit();

            return bitmapimage;
        }

        /// <summary>
        /// Creates a Bitmap given brightness, contrast and gamma
        /// </summary>
        /// <param name="originalImage"></param>
        /// <param name="brightness"></param>
        /// <param name="contrast"></param>
        /// <param name="gamma"></param>
        /// <returns></returns>
        public static Bitmap changeColor(Bitmap originalImage, double brightness, double contrast, double gamma)
        {
            System.Drawing.Rectangle adjustedRect = new System.Drawing.Rectangle(0, 0, originalImage.Width, originalImage.Height);
            // Graphics.FromImage cannot draw on an indexed pixel format, so originalImage must not
            // use one.
            Bitmap adjustedImage = (Bitmap)originalImage.Clone(adjustedRect, originalImage.PixelFormat);

            float adjustedGamma = 1f;
            var brightmod = (float)(brightness - 1.0f);
            // contrast scales the colour channels around zero, and gamma scales alpha, so a gamma
            // of 0.5 halves opacity. The last row adds brightmod to each channel in 0..1 units:
            // brightness 1.2 adds 0.2, about 51 of 255, and brightness 1 leaves colours unchanged.
            float[][] matrix = {
                        new float[] {(float)contrast, 0, 0, 0, 0}, // scale first color
                        new float[] {0, (float)contrast, 0, 0, 0}, // scale second color
                        new float[] {0, 0, (float)contrast, 0, 0}, // scale third color
                        new float[] {0, 0, 0, (float)gamma, 0}, // scale alpha
                        new float[] {brightmod, brightmod, brightmod, 0, 1}
                        };

            ImageAttributes attributes = new ImageAttributes();

            attributes.ClearColorMatrix();
            attributes.SetColorMatrix(new ColorMatrix(matrix), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            // A gamma of 1 leaves the tone curve as it is, so all of the adjustment comes from the
            // matrix.
            attributes.SetGamma(adjustedGamma, ColorAdjustType.Bitmap);

            var graphics = System.Drawing.Graphics.FromImage(adjustedImage);
            // Drawing uses the default source-over mode, so where the scaled alpha is below one
            // the result blends with the unadjusted pixels already in the clone.
            graphics.DrawImage(originalImage, new System.Drawing.Rectangle(0, 0, adjustedImage.Width, adjustedImage.Height)
                    , 0, 0, adjustedRect.Width, adjustedRect.Height, System.Drawing.GraphicsUnit.Pixel, attributes);

            graphics.Flush();
            return adjustedImage;
        }

        public static bool getPixelColorUnderMouse(FrameworkElement element, out byte red, out byte green, out byte blue)
        {
            red = 0; green = 0; blue = 0;
            Point p = Mouse.GetPosition(element);
            // At 96 DPI one WPF unit is one pixel, so the mouse position indexes the bitmap
            // directly. The size is truncated, so a width of 100.7 gives 100 pixels.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)element.ActualWidth, (int)element.ActualHeight, 96, 96, PixelFormats.Default);
            rtb.Render(element);
            // A position outside the rendered area returns false with all channels zero.
            if (p.X >= 0 && p.Y >= 0 && p.X < rtb.PixelWidth && p.Y < rtb.PixelHeight)
            {
                var crop = new CroppedBitmap(rtb, new System.Windows.Int32Rect((int)p.X, (int)p.Y, 1, 1));
                var pixel = new byte[4];
                // The rendered pixel is premultiplied BGRA: blue comes first, red third and alpha
                // last. On a partly transparent pixel the colour bytes are already scaled by
                // alpha.
                crop.CopyPixels(pixel, 4, 0);
                red = pixel[2];
                green = pixel[1];
                blue = pixel[0];
                return true;
            }
            else
            {
                return false;
            }
        }

        public static byte grayscaleColor(byte red, byte green, byte blue)
        {
            // A weighted sum of the channels, truncated: pure red 255 gives 76.
            return (byte)(0.299 * red + 0.587 * green + 0.114 * blue);
        }

        public static bool matchColor(Brush brush, int a, int r = -1, int g = -1, int b = -1)
        {
            // Brushes that are not solid never match. A negative value skips that channel:
            // matchColor(b, 255) matches any opaque solid colour, and an a of -1 ignores alpha.
            SolidColorBrush solid = brush as SolidColorBrush;
            if (solid == null) return false;

            if (a >= 0 && a != solid.Color.A) return false;
            if (r >= 0 && r != solid.Color.R) return false;
            if (g >= 0 && g != solid.Color.G) return false;
            if (b >= 0 && b != solid.Color.B) return false;

            return true;
        }

        public static void doEvents()
        {
            // Pumps this thread's pending window messages, so event handlers, including ones that
            // start another wait, can run inside this call.
            System.Windows.Forms.Application.DoEvents();
        }

        public static bool doEvents(Func<bool> exitcondition, int timeout_ms = int.MaxValue)
        {
            Stopwatch sw = Stopwatch.StartNew();
            if (timeout_ms != int.MaxValue) sw.Start();
            // The default timeout of int.MaxValue milliseconds, about 24.8 days, means waiting
            // until the condition holds.
            while (!exitcondition() && sw.ElapsedMilliseconds < timeout_ms)
            {
                doEvents();
                Thread.Sleep(1);
            }
            // The condition is checked again after the loop, so a timeout returns false unless it
            // became true in the meantime. exitcondition runs at least twice.
            return exitcondition();
        }

        public static bool doEvents(Func<bool> exitcondition, Action loopFunc, int timeout_ms = int.MaxValue, int sleep_ms = 1)
        {
            Stopwatch sw = Stopwatch.StartNew();
            if (timeout_ms != int.MaxValue) sw.Start();
            while (!exitcondition() && sw.ElapsedMilliseconds < timeout_ms)
            {
                // loopFunc runs before each pump and only while the condition is false. A sleep_ms
                // of zero or less skips the pause and keeps the thread busy.
                loopFunc();
                doEvents();
                if (sleep_ms > 0) Thread.Sleep(sleep_ms);
            }
            return exitcondition();
        }

        public static Bitmap bitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                // PNG keeps alpha and is lossless, so the pixels come through the round trip
                // unchanged.
                BitmapEncoder enc = new PngBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                Bitmap bitmap = new Bitmap(outStream);

                // A Bitmap built from a stream needs that stream for its whole life, so a copy is
                // returned before the using block disposes outStream.
                return new Bitmap(bitmap);
            }
        }

        public static BitmapImage bitmap2BitmapImage(Bitmap bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Png);
                memory.Position = 0;
                var bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                // OnLoad decodes all pixels during EndInit, which lets the using block dispose the
                // stream. Freeze then makes the image read-only and usable from other threads.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();
                bitmapimage.Freeze();
                return bitmapimage;
            }
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public static BitmapSource bitmap2bitmapSource(Bitmap source)
        {
            // Int32Rect.Empty converts the whole bitmap. The copy is made, so the GDI bitmap is
            // deleted afterwards.
            IntPtr hBitmap = source.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(
                                 hBitmap,
                                 IntPtr.Zero,
                                 System.Windows.Int32Rect.Empty,
                                 BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        public static Bitmap bitmapSource2Bitmap(BitmapSource bitmapsource)
        {
            //convert bitmapsource to bitmap
            Bitmap bitmap;
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new PngBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                // A Bitmap read from a stream needs that stream for its whole life, so an
                // independent copy is kept.
                using (var decoded = new Bitmap(outStream))
                    bitmap = new Bitmap(decoded);
            }
            return bitmap;
        }

        public static BitmapSource drawingImage2BitmapSource(DrawingImage source, int resolution = 96)
        {
            var visual = new DrawingVisual();
            var dc = visual.RenderOpen();
            // Drawn at its own Width and Height in WPF units. The pixel size truncates them, so
            // 10.7 gives 10.
            dc.DrawImage(source, new Rect(new System.Windows.Point(0, 0), new Size(source.Width, source.Height)));
            dc.Close();
            var rtb = new RenderTargetBitmap((int)source.Width, (int)source.Height, resolution, resolution, PixelFormats.Pbgra32);
            rtb.Render(visual);
            return rtb;
        }

        #region Converting XAML to Control

        public static string AssemblyName
        {
            get
            {
                // Defaults to the assembly that contains UITool, not the calling application's
                // assembly. Setting null restores that default on the next read.
                if (ASSEMBLYNAME == null) ASSEMBLYNAME = Assembly.GetExecutingAssembly().GetName().Name;
                return UITool.ASSEMBLYNAME;
            }
            set { UITool.ASSEMBLYNAME = value; }
        }
        private static string ASSEMBLYNAME;

        public static ImageSource getImageResource(string assemblyName, string resourceName)
        {
            ImageSource image = null;
            try
            {
                // Goes through the pack URI, so the file must be a WPF resource of the named
                // assembly. Any failure, including a missing file, is rethrown as a plain
                // Exception naming the resource, with the cause in InnerException.
                StreamReader sr = new StreamReader(Application.GetResourceStream(getResourceURI(assemblyName, resourceName)).Stream);
                image = BitmapFrame.Create(sr.BaseStream);
            }
            catch (Exception ex)
            {
                throw new Exception("Error getting ImageResource (" + resourceName + ") from (" + assemblyName + ")", ex);
            }

            return image;
        }
        public static ImageSource getImageResource(object asmObject, string resourceName)
        {
            // GetType() is the runtime type, so an instance of a subclass declared in another
            // assembly looks up resources in that assembly.
            return getImageResource(asmObject.GetType().Assembly.GetName().Name, resourceName);
        }
        public static ImageSource getImageResource(Type classType, string resourceName)
        {
            return getImageResource(classType.Assembly.GetName().Name, resourceName);
        }
        public static ImageSource getImageResource(string resourceName)
        {
            return getImageResource(AssemblyName, resourceName);
        }

        public static BitmapSource getBitmapResource(string assemblyName, string resourceName)
        {
            BitmapSource image = null;
            try
            {
                StreamReader sr = new StreamReader(Application.GetResourceStream(getResourceURI(assemblyName, resourceName)).Stream);
                image = BitmapFrame.Create(sr.BaseStream);
            }
            catch (Exception ex)
            {
                throw new Exception("Error getting BitmapResource (" + resourceName + ") from (" + assemblyName + ")", ex);
            }

            return image;
        }
        public static BitmapSource getBitmapResource(object asmObject, string resourceName)
        {
            return getBitmapResource(asmObject.GetType().Assembly.GetName().Name, resourceName);
        }
        public static BitmapSource getBitmapResource(Type classType, string resourceName)
        {
            return getBitmapResource(classType.Assembly.GetName().Name, resourceName);
        }
        public static BitmapSource getBitmapResource(string resourceName)
        {
            return getBitmapResource(AssemblyName, resourceName);
        }

        public static string getStringResource(string assemblyName, string resourceName)
        {
            string output = "";
            try
            {
                StreamReader sr = new StreamReader(Application.GetResourceStream(getResourceURI(assemblyName, resourceName)).Stream);
                output = sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                throw new Exception("Error getting StringResource (" + resourceName + ") from (" + assemblyName + ")", ex);
            }
            return output;
        }
        public static string getStringResource(object asmObject, string resourceName)
        {
            return getStringResource(asmObject.GetType().Assembly.GetName().Name, resourceName);
        }
        public static string getStringResource(Type classType, string resourceName)
        {
            return getStringResource(classType.Assembly.GetName().Name, resourceName);
        }
        public static string getStringResource(string resourceName)
        {
            return getStringResource(AssemblyName, resourceName);
        }

        public static Stream getSteamResource(string assemblyName, string resourceName)
        {
            Stream stream = null;
            try
            {
                // Manifest resources are read from the assembly named assemblyName, which also
                // builds the name prefix. With "MyAsm" and "img/a.png" the name is
                // "MyAsm.img.a.png". A missing resource gives a null stream, not an exception.
                stream = Assembly.Load(assemblyName).GetManifestResourceStream(assemblyName + "." + resourceName.Replace('/', '.'));
            }
            catch (Exception ex)
            {
                throw new Exception("Error getting StreamResource (" + resourceName + ") from (" + assemblyName + ")", ex);
            }
            return stream;
        }
        public static Stream getSteamResource(object asmObject, string resourceName)
        {
            return getSteamResource(asmObject.GetType().Assembly.GetName().Name, resourceName);
        }
        public static Stream getSteamResource(Type classType, string resourceName)
        {
            return getSteamResource(classType.Assembly.GetName().Name, resourceName);
        }
        public static Stream getSteamResource(string resourceName)
        {
            return getSteamResource(AssemblyName, resourceName);
        }

        public static Uri getResourceURI(string assemblyName, string resourceName)
        {
            // For "MyAsm" and "images/icon.png" the URI ends in
            // "/MyAsm;component/images/icon.png". Folders are separated with forward slashes.
            Uri uri = new Uri("pack://application:,,,/" + assemblyName + ";component/" + resourceName, UriKind.RelativeOrAbsolute);
            return uri;
        }
        public static Uri getResourceURI(Object asmObject, string resourceName)
        {
            return getResourceURI(asmObject.GetType().Assembly.GetName().Name, resourceName);
        }
        public static Uri getResourceURI(Type classType, string resourceName)
        {
            return getResourceURI(classType.Assembly.GetName().Name, resourceName);
        }
        public static Uri getResourceURI(string resourceName)
        {
            return getResourceURI(AssemblyName, resourceName);
        }


        /// <summary>
        /// Replaces every #NS# in loadXAML, so "&lt;Grid #NS#&gt;" becomes a root that declares the
        /// WPF, x and system prefixes. The system prefix maps to mscorlib, so markup can use
        /// system:String or system:Double.
        /// </summary>
        private const string XAML_NAMESPACES = "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:system=\"clr-namespace:System;assembly=mscorlib\"";
        /// <summary>
        /// Allows one to use a XAML string to create a XAML control.
        /// Use the #NS# token to paste-in the XML namespace declaration.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xaml"></param>
        /// <returns></returns>
        public static T loadXAML<T>(string xaml)
        {
            //inject namespaces to xaml template
            xaml = xaml.Replace("#NS#", XAML_NAMESPACES);

            //remove XAML class decorator
            int classIndex = xaml.IndexOf("x:Class=\"");
            // XamlReader.Load rejects x:Class, so the first x:Class attribute is cut out up to its
            // closing quote. The 9 is the length of x:Class=".
            if (classIndex > 0)
            {
                int classEnd = xaml.IndexOf("\"", classIndex + 9);
                xaml = xaml.Remove(classIndex, classEnd - classIndex + 1);
            }

            using (var stringReader = new StringReader(xaml))
            {
                using (var xmlTextReader = XmlReader.Create(stringReader))
                {
                    // The cast throws InvalidCastException when the markup's root is not a T.
                    return (T)XamlReader.Load(xmlTextReader);
                }
            }
        }
        public static DrawingImage loadXAMLDrawingImage(string xaml)
        {
            // The fragment becomes the content of a DrawingImage root that declares the namespaces
            // itself, so it holds only the drawing, without its own root or #NS#.
            xaml = "<DrawingImage xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" " +
                   "xmlns:system=\"clr-namespace:System;assembly=mscorlib\">" + xaml + "</DrawingImage>";

            return loadXAML<DrawingImage>(xaml);
        }
        #endregion
    }
}
