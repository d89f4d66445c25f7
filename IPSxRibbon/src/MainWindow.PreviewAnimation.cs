/*
 * Holds the state behind the window's preview and animation features: synchronization objects and
 * a shared list of preview items for a preview thread, zoom dependency properties with their
 * factor table, and a handle that walks an image across the window. MyZombieHandle places its
 * element at a random height, then moves it rightward from its own worker thread. Every UI change
 * goes through the window's Dispatcher. Once the element passes the window's right edge, the
 * window's animation is stopped and its extra content hidden.
 */
using IPSx.Api;

using RenvaVel;

using IPSxCore;

using IPSxDesigner;

using NorbeTo;

using DraneTia;

using SydaDor;

using System.Windows.Controls.Ribbon;
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Serialization;



using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;



using ContextMenuEventArgs = System.Windows.Controls.ContextMenuEventArgs;
using Grid = System.Windows.Controls.Grid;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using Point = System.Windows.Point;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using Rectangle = System.Windows.Shapes.Rectangle;
using ToolTip = System.Windows.Controls.ToolTip;




namespace IPSxRibbon
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : RibbonWindow
        , IProgressListener
        , IApplication
        , IEventListener
        , INotifyPropertyChanged
        , IHierarchicalDataClipBoardHost
        , IException
    {

        /// <summary>
        /// These route the clipboard host's bindings to the window's own collections, so bindings
        /// added through the interface act on this window.
        /// </summary>
        CommandBindingCollection IHierarchicalDataClipBoardHost.CommandBindings => base.CommandBindings;
        InputBindingCollection IHierarchicalDataClipBoardHost.InputBindings => base.InputBindings;

        /// <summary>
        /// Synch starts signaled, so the first WaitOne passes at once and then resets. WakeUp
        /// starts unsignaled, so a waiter blocks until Set is called.
        /// </summary>
        private static readonly System.Threading.AutoResetEvent Synch = new System.Threading.AutoResetEvent(true);
        private static readonly System.Threading.AutoResetEvent WakeUp = new System.Threading.AutoResetEvent(false);

        private class PreviewItem
        {
            public Settings Settings { get; }
            public ImageDefinition Image { get; }

            public PreviewItem(Settings settings, ImageDefinition image)
            {
                this.Settings = settings;
                this.Image = image;
            }
        }

        private static Thread _preview = null;
        /// <summary>
        /// Static, so the preview thread and the list of queued settings/image pairs are shared by
        /// all windows.
        /// </summary>
        private static List<PreviewItem> PreviewItems = new List<PreviewItem>();


        /// <summary>
        /// An initial count of one lets only one caller hold the semaphore at a time.
        /// </summary>
        private static SemaphoreSlim _lockUpdateData = new SemaphoreSlim(1);

        #region Dependency Properties

        /// <summary>
        /// Index 6 is 1.0 (100%). Lower indices zoom out and higher ones zoom in.
        /// </summary>
        private static readonly float[] ZoomFactorTable =
        {
            0.15f,
            0.25f,
            0.5f,
            0.6f,
            0.75f,
            0.9f,
            1f,
            1.25f,
            1.5f
        };

        /// <summary>
        /// The default of -1 lies outside the table's indices 0 to 8. Every change passes the new
        /// index to OnZoomChanged.
        /// </summary>
        public static readonly DependencyProperty ZoomIndexProperty = DependencyProperty.Register(
            "ZoomIndex",
            typeof(int),
            typeof(MainWindow),
            new FrameworkPropertyMetadata(
                -1,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => (d as MainWindow).OnZoomChanged((int)e.NewValue)
            )
        );

        public static readonly DependencyProperty ZoomValueProperty = DependencyProperty.Register(
            "ZoomValue",
            typeof(string),
            typeof(MainWindow));

        private static readonly int[] SpeedMeterSize =
        {
            100,
            150,
            200,
            300,
            400
        };
        #endregion
        public class MyZombieHandle
        {
            public FrameworkElement Image { get; }
            private bool _isRunning = true;
            private const int ZombieHeight = 253;

            public MyZombieHandle(FrameworkElement img)
            {
                this.Image = img;
                // For an owner 800 high, half is 400 and Next(-400, 147) puts the top between 0
                // and 546, keeping the 253-high figure inside the owner.
                int half= (int)((RenvaVel.Helper.GetOwner(img).ActualHeight /2));
                var random = new Random();
                Canvas.SetTop(img, half + random.Next(-half, half - ZombieHeight));
                // Movement runs on its own thread so the sleeps between steps do not block the UI.
                var thread = new Thread(ThreadLoop);
                thread.Start();
            }

            public void Stop()
            {
                // The flag is cleared first, so the loop ends on its next check even when the
                // early return below is taken.
                this._isRunning = false;
                var panel = (this.Image?.Parent as Panel);
                if (panel == null)
                    return;
                panel.Children.Remove(this.Image);
                panel.IsHitTestVisible = false;
            }

            public void ThreadLoop()
            {

                var random = new Random();
                var left = -200;
                while (this._isRunning)
                {
                    // Invoke blocks until the UI thread applies the position, so each step is
                    // drawn before the next one is computed.
                    MainWindow.Instance.Dispatcher.Invoke(() => Canvas.SetLeft(this.Image, left));
                    // The element advances 0 to 5 pixels per pass, 2.5 on average. From -200,
                    // crossing a 1000-wide window takes about 480 passes.
                    left += random.Next(0, 6);

                    MainWindow.Instance.Dispatcher.Invoke(() =>
                    {
                        // ActualWidth is read on the UI thread. Reaching the edge stops the
                        // animation, but this loop ends only when _isRunning is cleared.
                        if (left >= MainWindow.Instance.ActualWidth)
                        {
                            MainWindow.Instance.StopAnim();
                            MainWindow.Instance.HideExtra();
                        }
                    });
                    System.Threading.Thread.Sleep(8);
                }
            }

        }

    }
}
