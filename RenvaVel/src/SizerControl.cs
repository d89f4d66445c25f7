/*
 * Content control that reports a scaled version of its content's desired size, optionally scaling
 * only the part above MinWidth or MinHeight. The result is clamped to the available space and
 * rounded to whole pixels. Four dependency properties drive the scaling, and each one re-triggers
 * measurement when changed. The control hides itself when either scaled dimension falls below one
 * pixel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IPSxCore.Extensions;

namespace RenvaVel
{
    public class SizerControl: ContentControl
    {
        protected override Size MeasureOverride(Size constraint)
        {
            // Value.IsInfinity gates replacing the available height with 1280, which gives the
            // height clamp below a finite bound.
            if (Value.IsInfinity(constraint.Height))
                constraint.Height = 1280;

            var measured = base.MeasureOverride(constraint);
            double mw, mh;

            // Example: a measured width of 300 with MinWidth 100 and WidthMultiply 0.5 gives
            // (300-100)*0.5+100 = 200 with UseMinWidth, and 150 without it.
            if (UseMinWidth)
                mw = (measured.Width - MinWidth) * WidthMultiply + MinWidth;
            else
                mw = measured.Width * WidthMultiply;

            if (UseMinHeight)
                mh = (measured.Height - MinHeight) * HeightMultiply + MinHeight;
            else
                mh = measured.Height * HeightMultiply;

            // An infinite width constraint never triggers this clamp.
            if (mw > constraint.Width)
                mw = constraint.Width;

            if (mh > constraint.Height)
                mh = constraint.Height;

            // Hidden rather than Collapsed keeps the control in layout. The property is only
            // assigned when its value actually changes.
            if (mh < 1 || mw < 1)
            {
                if (Visibility != Visibility.Hidden)
                    Visibility = Visibility.Hidden;
            }
            else
                if (Visibility != Visibility.Visible)
                    Visibility = Visibility.Visible;

            // Adding 0.5 before truncating rounds positive sizes to the nearest integer, so 199.5
            // becomes 200.
            return new Size((int)(mw + 0.5), (int)(mh + 0.5));
        }

        public double WidthMultiply
        {
            get { return (double)GetValue(WidthMultiplyProperty); }
            set { SetValue(WidthMultiplyProperty, value); }
        }

        public bool UseMinWidth
        {
            get { return (bool)GetValue(UseMinWidthProperty); }
            set { SetValue(UseMinWidthProperty, value); }
        }

        public double HeightMultiply
        {
            get { return (double)GetValue(HeightMultiplyProperty); }
            set { SetValue(HeightMultiplyProperty, value); }
        }

        public bool UseMinHeight
        {
            get { return (bool)GetValue(UseMinHeightProperty); }
            set { SetValue(UseMinHeightProperty, value); }
        }

        // Dependency Properties
        public static readonly DependencyProperty WidthMultiplyProperty =
           DependencyProperty.Register("WidthMultiply",
              typeof(Double), typeof(SizerControl),
              new FrameworkPropertyMetadata(
                 1.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// With all four defaults, the content size stays unchanged: both multipliers are 1.0 and
        /// no minimum offset applies.
        /// </summary>
        public static readonly DependencyProperty UseMinWidthProperty =
           DependencyProperty.Register("UseMinWidth",
              typeof(bool), typeof(SizerControl),
              new FrameworkPropertyMetadata(
                 false, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty HeightMultiplyProperty =
           DependencyProperty.Register("HeightMultiply",
              typeof(Double), typeof(SizerControl),
              new FrameworkPropertyMetadata(
                 1.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty UseMinHeightProperty =
           DependencyProperty.Register("UseMinHeight",
              typeof(bool), typeof(SizerControl),
              new FrameworkPropertyMetadata(
                 false, FrameworkPropertyMetadataOptions.AffectsMeasure));
    }
}
