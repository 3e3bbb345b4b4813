using System;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// Lays its children out left to right and starts a new line when the next child would not
    /// fit. Spacing is the gap between children and between lines.
    /// </summary>
    public class WrapLayout : Layout<Xamarin.Forms.View>
    {
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create("Spacing", typeof(double), typeof(WrapLayout), 5d, propertyChanged: (b, o, n) => ((WrapLayout)b).InvalidateLayout());
        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            Size size = Arrange(widthConstraint, false, 0, 0);
            return new SizeRequest(size);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            Arrange(width, true, x, y);
        }

        /// <summary>
        /// Walks the visible children line by line within the given width and returns the space
        /// used; with layout true it also places them.
        /// </summary>
        private Size Arrange(double width, bool layout, double x, double y)
        {
            double lineX = 0, lineY = 0, lineHeight = 0, usedWidth = 0;
            foreach (Xamarin.Forms.View child in Children)
            {
                if (!child.IsVisible)
                    continue;
                Size request = child.Measure(double.PositiveInfinity, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                if (lineX > 0 && lineX + request.Width > width)
                {
                    lineX = 0;
                    lineY += lineHeight + Spacing;
                    lineHeight = 0;
                }
                if (layout)
                    LayoutChildIntoBoundingRegion(child, new Rectangle(x + lineX, y + lineY, request.Width, request.Height));
                lineX += request.Width + Spacing;
                lineHeight = Math.Max(lineHeight, request.Height);
                usedWidth = Math.Max(usedWidth, lineX - Spacing);
            }
            return new Size(usedWidth, lineY + lineHeight);
        }
    }
}
