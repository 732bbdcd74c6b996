/*
 * Sizes and centres one child in the largest box of the aspect ratio that fits; measure and
 * arrange both call Fit on the space offered.
 */
using System.Windows;
using System.Windows.Controls;

namespace Infrastructure.Support
{
    /// <summary>
    /// Gives its child the largest size of the set aspect ratio (width / height, 4:3 unless set) that fits, centred.
    /// </summary>
    public class AspectRatioLayoutDecorator : Decorator
    {
        /// <summary>
        /// The validation callback rejects zero, negative, infinite and NaN ratios, so Fit never
        /// divides by zero.
        /// </summary>
        public static readonly DependencyProperty AspectRatioProperty = DependencyProperty.Register(
            nameof(AspectRatio), typeof(double), typeof(AspectRatioLayoutDecorator),
            new FrameworkPropertyMetadata(4.0 / 3.0, FrameworkPropertyMetadataOptions.AffectsMeasure),
            v => v is double d && d > 0 && !double.IsInfinity(d));

        public double AspectRatio
        {
            get { return (double)GetValue(AspectRatioProperty); }
            set { SetValue(AspectRatioProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (Child == null)
            {
                return new Size();
            }
            Size size = Fit(constraint);
            Child.Measure(size);
            return size;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (Child == null)
            {
                return arrangeSize;
            }
            Size size = Fit(arrangeSize);
            // Offsets split the leftover space evenly; for 800 by 450 the child starts at x 100, y
            // 0.
            Child.Arrange(new Rect(new Point((arrangeSize.Width - size.Width) / 2, (arrangeSize.Height - size.Height) / 2), size));
            return arrangeSize;
        }

        private Size Fit(Size available)
        {
            double width = available.Width, height = available.Height;
            // Unbounded in both directions leaves nothing to fit, so the child gets an empty size.
            if (double.IsInfinity(width) && double.IsInfinity(height))
            {
                return new Size(0, 0);
            }
            // An infinite side follows from the other: height 300 at 4/3 gives width 400.
            if (double.IsInfinity(width))
            {
                width = height * AspectRatio;
            }
            if (double.IsInfinity(height))
            {
                height = width / AspectRatio;
            }
            // Example: 800 by 450 at 4/3 is wider (1.78 > 1.33), so height limits it: 600 by 450.
            return width / height > AspectRatio ? new Size(height * AspectRatio, height) : new Size(width, width / AspectRatio);
        }
    }
}
