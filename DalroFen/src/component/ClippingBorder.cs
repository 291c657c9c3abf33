using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace DalroFen.component
{
    /// <summary>
    /// Implements a border element that clips the child element
    /// to the inner bounds of the border, including taking the corner radius
    /// into account. 
    /// </summary>
    public class ClippingBorder : Border
    {
        /// <summary>
        /// geometry of the clipping area
        /// </summary>
        private Geometry clipGeometry;

        /// <summary>
        /// Attribute required for remembering the old clip-value of the child, which
        /// was destroyed by setting the child by Border
        /// </summary>
        private object oldClip;

        /// <summary>
        /// Applies the clip of the child on every render pass.
        /// </summary>
        /// <param name="dc">WPF DrawingContext element</param>
        protected override void OnRender(DrawingContext dc)
        {
            // The clip is rebuilt before every render so that it follows the child's current
            // RenderSize.
            this.OnApplyChildClip();
            base.OnRender(dc);
        }

        /// <summary>
        /// Overrides the set of the child of the border, this
        /// recovers the clipping value of the previous child
        /// element.
        /// </summary>
        /// <remarks>
        /// Warning: If the clip was modified after the call to set child this
        /// workaround won't work and needs to be handled manually.
        /// </remarks>
        public override UIElement Child
        {
            get
            {
                return base.Child;
            }
            set
            {
                // Assigning the same child again does nothing, so the remembered clip is not
                // overwritten by the clip this border applied itself.
                if (this.Child != value)
                {
                    if (this.Child != null)
                    {
                        // restore previous child clip value
                        this.Child.SetValue(ClipProperty, this.oldClip);
                    }

                    if (value != null)
                    {
                        // The new child's own local clip is kept so it can be written back when
                        // that child is later replaced.
                        this.oldClip = value.ReadLocalValue(ClipProperty);
                    }
                    else
                    {
                        this.oldClip = null;
                    }

                    base.Child = value;
                }
            }
        }

        /// <summary>
        /// Do the clipping of the child element.
        /// </summary>
        protected virtual void OnApplyChildClip()
        {
            var origChild = this.Child;
            // skip if we don't have a child
            if (origChild == null)
            {
                return;
            }

            // The clip is in the child's coordinates, so the rectangle starts at 0,0 with the
            // child's rendered size.
            this.clipGeometry = GetRoundRectangle(new Rect(this.Child.RenderSize), this.BorderThickness, this.CornerRadius);

            origChild.Clip = this.clipGeometry;
        }




        /// <summary>
        /// Creates a (rounded) corner rectangle geometry.
        /// Corner radii close to zero are handled as zero, as we would
        /// otherwise get a clip with 4 elliptic arcs with sizes close to zero.
        /// Half of the border thickness at each side is taken into account
        /// for the size and position of the corners.
        /// </summary>
        /// <param name="baseRect">rectangle bounds for the rounded rectangle</param>
        /// <param name="thickness">border thickness at each side of the rectangle</param>
        /// <param name="cornerRadius">rounded corner radius at each corner, NOT adjusted</param>
        /// <returns>a clip geometry</returns>
        public static Geometry GetRoundRectangle(Rect baseRect, Thickness thickness, CornerRadius cornerRadius)
        {
            // "remove" zeros close to zero as we otherwise produce elliptic arcs with an infinitesimally small radius
            if (cornerRadius.TopLeft < double.Epsilon)
            {
                cornerRadius.TopLeft = 0;
            }

            if (cornerRadius.TopRight < double.Epsilon)
            {
                cornerRadius.TopRight = 0;
            }

            if (cornerRadius.BottomLeft < double.Epsilon)
            {
                cornerRadius.BottomLeft = 0;
            }

            if (cornerRadius.BottomRight < double.Epsilon)
            {
                cornerRadius.BottomRight = 0;
            }

            // adjust the thickness to be an offset to the outer bounds
            double left = thickness.Left * 0.5;
            // Only half of each border side is inset, matching a stroke centred on the edge. A
            // thickness of 1 gives an offset of 0.5.
            if (left < double.Epsilon)
            {
                left = 0;
            }

            double top = thickness.Top * 0.5;
            if (top < double.Epsilon)
            {
                top = 0;
            }

            double right = thickness.Right * 0.5;
            if (right < double.Epsilon)
            {
                right = 0;
            }

            double bottom = thickness.Bottom * 0.5;
            if (bottom < double.Epsilon)
            {
                bottom = 0;
            }

            // calculate the inner bounds of the corners, adjust to inside;
            // adjust offset if the previous radius is too small to round the corner
            Rect rectTopLeft = new Rect(
                baseRect.Location.X,
                baseRect.Location.Y,
                Math.Max(0, cornerRadius.TopLeft - left),
                Math.Max(0, cornerRadius.TopLeft - top));

            // The corner box ends exactly at the right edge. With width 100, radius 4 and a right
            // offset of 0.5: x = 96.5 and width = 3.5, so 96.5 + 3.5 = 100.
            Rect rectTopRight = new Rect(
                baseRect.Location.X + baseRect.Width - cornerRadius.TopRight + right,
                baseRect.Location.Y,
                Math.Max(0, cornerRadius.TopRight - right),
                Math.Max(0, cornerRadius.TopRight - top));

            Rect rectBottomRight = new Rect(
                baseRect.Location.X + baseRect.Width - cornerRadius.BottomRight + right,
                baseRect.Location.Y + baseRect.Height - cornerRadius.BottomRight + bottom,
                Math.Max(0, cornerRadius.BottomRight - right),
                Math.Max(0, cornerRadius.BottomRight - bottom));

            Rect rectBottomLeft = new Rect(
                baseRect.Location.X,
                baseRect.Location.Y + baseRect.Height - cornerRadius.BottomLeft + bottom,
                Math.Max(0, cornerRadius.BottomLeft - left),
                Math.Max(0, cornerRadius.BottomLeft - bottom));

            // adjust our corners if they intersect
            if (rectTopLeft.Right > rectTopRight.Left)
            {
                // When two corners overlap, the available length is split in proportion to their
                // sizes. With width 10 and corner widths 8 and 4, the left corner gets 6.67 and
                // the right gets 3.33.
                double width = (rectTopLeft.Width / (rectTopLeft.Width + rectTopRight.Width)) * baseRect.Width;
                rectTopLeft = new Rect(
                    rectTopLeft.Location.X,
                    rectTopLeft.Location.Y,
                    width,
                    rectTopLeft.Height);
                rectTopRight = new Rect(
                    baseRect.Left + width,
                    rectTopRight.Location.Y,
                    Math.Max(0, baseRect.Width - width),
                    rectTopRight.Height);
            }

            // The same proportional split is applied vertically on the right side, then along the
            // bottom and the left side. Each step uses the boxes already adjusted by the earlier
            // steps.
            if (rectTopRight.Bottom > rectBottomRight.Top)
            {
                double height = (rectTopRight.Height / (rectTopRight.Height + rectBottomRight.Height)) * baseRect.Height;
                rectTopRight = new Rect(
                    rectTopRight.Location.X,
                    rectTopRight.Location.Y,
                    rectTopRight.Width,
                    height);
                rectBottomRight = new Rect(
                    rectBottomRight.Location.X,
                    baseRect.Top + height,
                    rectBottomRight.Width,
                    Math.Max(0, baseRect.Height - height));
            }

            if (rectBottomRight.Left < rectBottomLeft.Right)
            {
                double width = (rectBottomLeft.Width / (rectBottomLeft.Width + rectBottomRight.Width)) * baseRect.Width;
                rectBottomLeft = new Rect(
                    rectBottomLeft.Location.X,
                    rectBottomLeft.Location.Y,
                    width,
                    rectBottomLeft.Height);
                rectBottomRight = new Rect(
                    baseRect.Left + width,
                    rectBottomRight.Location.Y,
                    Math.Max(0, baseRect.Width - width),
                    rectBottomRight.Height);
            }

            if (rectBottomLeft.Top < rectTopLeft.Bottom)
            {
                double height = (rectTopLeft.Height / (rectTopLeft.Height + rectBottomLeft.Height)) * baseRect.Height;
                rectTopLeft = new Rect(
                    rectTopLeft.Location.X,
                    rectTopLeft.Location.Y,
                    rectTopLeft.Width,
                    height);
                rectBottomLeft = new Rect(
                    rectBottomLeft.Location.X,
                    baseRect.Top + height,
                    rectBottomLeft.Width,
                    Math.Max(0, baseRect.Height - height));
            }

            // create the border geometry
            StreamGeometry geom = new StreamGeometry();
            using (StreamGeometryContext ctx = geom.Open())
            {
                // The figure starts at the lower end of the top-left arc and runs clockwise. A
                // corner box of size zero gives a degenerate arc, which draws a sharp corner.
                // Because the figure is closed, the last arc joins back to the start point.
                ctx.BeginFigure(rectTopLeft.BottomLeft, true, true);
                ctx.ArcTo(rectTopLeft.TopRight, rectTopLeft.Size, 0.0, false, SweepDirection.Clockwise, true, true);
                ctx.LineTo(rectTopRight.TopLeft, true, true);
                ctx.ArcTo(rectTopRight.BottomRight, rectTopRight.Size, 0.0, false, SweepDirection.Clockwise, true, true);
                ctx.LineTo(rectBottomRight.TopRight, true, true);
                ctx.ArcTo(rectBottomRight.BottomLeft, rectBottomRight.Size, 0.0, false, SweepDirection.Clockwise, true, true);
                ctx.LineTo(rectBottomLeft.BottomRight, true, true);
                ctx.ArcTo(rectBottomLeft.TopLeft, rectBottomLeft.Size, 0.0, false, SweepDirection.Clockwise, true, true);
            }

            return geom;
        }
    }
    
}
