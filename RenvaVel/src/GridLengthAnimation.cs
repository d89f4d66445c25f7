/*
 * Animates a grid column width or row height by interpolating linearly between the numbers of From
 * and To, yielding a pixel length on each tick of the animation clock; defaultOriginValue and
 * defaultDestinationValue are not used.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace RenvaVel
{
    /// <summary>Animates a GridLength (a column width or row height) from From to To, in pixels.</summary>
    public class GridLengthAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(GridLength), typeof(GridLengthAnimation));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(GridLength), typeof(GridLengthAnimation));

        public override Type TargetPropertyType
        {
            get { return typeof(GridLength); }
        }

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

        /// <summary>
        /// WPF makes copies of a Freezable through this method, so it has to return a new instance
        /// of this type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            var from = From.Value;
            var to = To.Value;
            // A clock with no current progress counts as progress 0, which gives From.
            var progress = animationClock.CurrentProgress ?? 0.0;
            // A star target ends as a star length, so the column shares space again afterwards.
            if (progress >= 1.0 && To.IsStar)
                return To;
            // From 100 to 300 at progress 0.25 gives 100 + 200 × 0.25 = 150 pixels.
            return new GridLength(from + (to - from) * progress, GridUnitType.Pixel);
        }
    }
}
