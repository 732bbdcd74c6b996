using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Infrastructure.Animations
{
    /// <summary>
    /// Animates a GridLength (a ColumnDefinition's Width) in pixels or stars: "62" → "1*", "0" → "2*", "2*" → "0".
    /// Without From it starts from the current value; without To it ends at the base value. Lengths of the same
    /// unit, or where one end is zero, are interpolated; a pixel ↔ star change between two non-zero lengths
    /// cannot be interpolated without the grid's size, so it keeps the start value and switches at the end.
    /// </summary>
    public class GridLengthAnimationStar : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register(nameof(From), typeof(GridLength), typeof(GridLengthAnimationStar));

        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register(nameof(To), typeof(GridLength), typeof(GridLengthAnimationStar));

        public GridLength From
        {
            get { return (GridLength)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public GridLength To
        {
            get { return (GridLength)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public override Type TargetPropertyType => typeof(GridLength);

        protected override Freezable CreateInstanceCore() => new GridLengthAnimationStar();

        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            GridLength from = ReadLocalValue(FromProperty) == DependencyProperty.UnsetValue ? AsLength(defaultOriginValue) : From;
            GridLength to = ReadLocalValue(ToProperty) == DependencyProperty.UnsetValue ? AsLength(defaultDestinationValue) : To;
            double progress = animationClock?.CurrentProgress ?? 0.0;
            var (value, star) = GridLengthInterpolation.Interpolate(from.Value, from.IsStar, to.Value, to.IsStar, progress);
            return new GridLength(value, star ? GridUnitType.Star : GridUnitType.Pixel);
        }

        private static GridLength AsLength(object value)
        {
            if (!(value is GridLength))
            {
                return new GridLength(0);
            }
            var length = (GridLength)value;
            return length.IsAuto ? new GridLength(0) : length;
        }
    }

    /// <summary>
    /// The same animation under the name ChatMain.xaml uses.
    /// </summary>
    public class GridLengthAnimation : GridLengthAnimationStar
    {
        protected override Freezable CreateInstanceCore() => new GridLengthAnimation();
    }

    /// <summary>
    /// The arithmetic of GridLengthAnimationStar, free of WPF types.
    /// </summary>
    public static class GridLengthInterpolation
    {
        /// <summary>
        /// The length at <paramref name="progress"/> (0..1) between two lengths given as value and star flag.
        /// </summary>
        public static (double Value, bool Star) Interpolate(double fromValue, bool fromStar, double toValue, bool toStar, double progress)
        {
            progress = Math.Max(0.0, Math.Min(1.0, progress));
            if (fromStar != toStar)
            {
                if (fromValue == 0)
                {
                    fromStar = toStar;
                }
                else if (toValue == 0)
                {
                    toStar = fromStar;
                }
                else
                {
                    return progress < 1.0 ? (fromValue, fromStar) : (toValue, toStar);
                }
            }
            return (fromValue + (toValue - fromValue) * progress, toStar);
        }
    }
}
