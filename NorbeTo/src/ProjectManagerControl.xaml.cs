/*
 * Code-behind for a control whose Main grid has a collapsible left column. The splitter's drag
 * handler limits that column's width and stores it in draggedWidthLeft. The double-click handler
 * reads that stored width to animate the column between a collapsed 34-pixel strip and its last
 * dragged width.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using RenvaVel;

namespace NorbeTo
{
    /// <summary>
    /// Interaction logic for ProjectManagerControl.xaml
    /// </summary>
    public partial class ProjectManagerControl : UserControl
    {
        #region Constructors

        public ProjectManagerControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Animate fixer panel
        /// </summary>
        private void AnimPanes(GridLength to, int index)
        {
            // HoldEnd keeps the animated width after the animation ends, overriding later local
            // Width values until the animation is removed.
            GridLengthAnimation animation = new GridLengthAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.3)),
                FillBehavior = FillBehavior.HoldEnd
            };

            // Get current grid size
            animation.From = new GridLength(Main.ColumnDefinitions[index].ActualWidth, GridUnitType.Pixel);
            animation.To = to;
            Main.ColumnDefinitions[index].BeginAnimation(ColumnDefinition.WidthProperty, animation);
        }

        /// <summary>
        /// The max width leaves room for column 1, column 2's minimum and 20 pixels; e.g. window
        /// 1200, column 1 at 400, minimum 200 gives 1200-(400+200+20)=580.
        /// </summary>
        private void TaskSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Left
            Main.ColumnDefinitions[0].MaxWidth = Application.Current.MainWindow.ActualWidth - (Main.ColumnDefinitions[1].ActualWidth + Main.ColumnDefinitions[2].MinWidth + 20);

            if (Main.ColumnDefinitions[0].MaxWidth < 300) Main.ColumnDefinitions[0].MaxWidth = 300;

            // Widths under 35 snap to 34, the collapsed width the double-click handler tests for.
            if (Main.ColumnDefinitions[0].Width.Value < 35)
            {
                Main.ColumnDefinitions[0].Width = new GridLength(34);
            }

            // Get current grid size
            Main.ColumnDefinitions[0].BeginAnimation(ColumnDefinition.WidthProperty, null);

            // Runs after clearing any held animation, so it reads the width the drag set rather
            // than an animated one.
            draggedWidthLeft = new GridLength(Main.ColumnDefinitions[0].Width.Value, GridUnitType.Pixel);
        }

        private void TaskSplitter_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (Main.ColumnDefinitions[0].Width.Value > 34)
            {
                AnimPanes(new GridLength(34, GridUnitType.Pixel), 0);
            }
            else
            {
                // A last drag that ended collapsed leaves nothing useful to restore, so the
                // default 300 is used instead.
                if (draggedWidthLeft.Equals(new GridLength(34)))
                {
                    AnimPanes(new GridLength(300, GridUnitType.Pixel), 0);
                }
                else
                {
                    AnimPanes(draggedWidthLeft, 0);
                }
            }
        }

        #endregion

        GridLength draggedWidthLeft = new GridLength(300, GridUnitType.Pixel);
    }
}
