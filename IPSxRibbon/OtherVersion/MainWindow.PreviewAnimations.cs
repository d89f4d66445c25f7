/*
 * Holds the main ribbon window's shared preview state, its zoom dependency properties and two
 * image animation handles. Each handle's constructor sets its image at a random height within the
 * owner's middle band and starts a thread on ThreadLoop. The zombie loop moves the image rightward
 * through the window's Dispatcher until it passes the window width, then calls StopAnim and
 * HideExtra. Stop clears the running flag and detaches the image from its parent panel.
 */
using IPSx.Api;
using RenvaVel;
using IPSxCore;
using IPSxCore.Properties;
using IPSxDesigner;
using NorbeTo;
using DraneTia;
using Microsoft.Scripting.Utils;
using Microsoft.Win32;
using Microsoft.Windows.Controls.Ribbon;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IPSxRibbon
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml.
    /// </summary>
    public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, SydaDor.IHierarchicalDataClipBoardHost, IException
    {
        /// <summary>
        /// Starts signaled, so the first wait passes at once; as an AutoResetEvent it lets one
        /// waiter through per Set.
        /// </summary>
        private static readonly AutoResetEvent Synch = new AutoResetEvent(true);

        /// <summary>
        /// Starts unsignaled, so a wait blocks until some caller sets it.
        /// </summary>
        private static readonly AutoResetEvent WakeUp = new AutoResetEvent(false);

        private static Thread _preview = null;

        /// <summary>
        /// Static, so every window instance shares these settings and image pairs.
        /// </summary>
        private static List<PreviewItem> PreviewItems = new List<PreviewItem>();

        private class PreviewItem
        {
            public IPSxCore.Settings Settings { get; }

            public ImageDefinition Image { get; }

            public PreviewItem(IPSxCore.Settings settings, ImageDefinition image)
            {
                Settings = settings;
                Image = image;
            }
        }

        /// <summary>
        /// Initial count 1 lets only one holder in at a time.
        /// </summary>
        private static SemaphoreSlim _lockUpdateData = new SemaphoreSlim(1);

        /// <summary>
        /// Explicit interface members hand the window's own binding collections to the clipboard
        /// host.
        /// </summary>
        CommandBindingCollection SydaDor.IHierarchicalDataClipBoardHost.CommandBindings
        {
            get { return base.CommandBindings; }
        }

        InputBindingCollection SydaDor.IHierarchicalDataClipBoardHost.InputBindings
        {
            get { return base.InputBindings; }
        }

        #region Zoom

        /// <summary>
        /// List of zoom factors supported by this control.
        /// </summary>
        private static readonly float[] ZoomFactorTable = { 0.15f, 0.25f, 0.5f, 0.6f, 0.75f, 0.9f, 1, 1.25f, 1.5f };

        /// <summary>
        /// Defaults to -1, outside ZoomFactorTable's indices 0 to 8; each change passes the new
        /// value to OnZoomChanged.
        /// </summary>
        public static readonly DependencyProperty ZoomIndexProperty =
              DependencyProperty.Register(
              "ZoomIndex",
              typeof(int),
              typeof(MainWindow),
              new FrameworkPropertyMetadata(-1,
                  FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                  (d, e) => (d as MainWindow).OnZoomChanged((int)e.NewValue))
              );


        public static readonly DependencyProperty ZoomValueProperty =
            DependencyProperty.Register(
            "ZoomValue",
            typeof(string),
            typeof(MainWindow)
            );

        #endregion

        #region Speedometer

        private static readonly int[] SpeedMeterSize = new int[] { 100, 150, 200, 300, 400 };

        public class MyZombieHandle
        {
            private const int ZombieHeight = 253;

            public FrameworkElement Image { get; }
            private bool _isRunning = true;

            public MyZombieHandle(FrameworkElement img)
            {
                Image = img;
                // Top is h plus a random offset in [-h, h-253). With an 800-high owner, h is 400
                // and top falls between 0 and 546, so the 253-high image stays inside. Random.Next
                // throws when its upper bound is below its lower, so the owner must be at least
                // 253 high.
                int h = (int)RenvaVel.Helper.GetOwner(Image).ActualHeight / 2;
                var rnd = new Random();
                Canvas.SetTop(Image, h + rnd.Next(-h, h - ZombieHeight));
                // Threads are foreground by default, so this one keeps running until Stop clears
                // the flag.
                var thread = new Thread(ThreadLoop);
                thread.Start();
            }

            public void Stop()
            {
                _isRunning = false;
                // Nothing to detach unless the image sits in a Panel.
                if (!(Image?.Parent is Panel p)) return;
                p.Children.Remove(Image);
                p.IsHitTestVisible = false;
            }

            public void ThreadLoop()
            {
                var rnd = new Random();
                int x = -200;

                while (_isRunning)
                {
                    // The loop runs off the UI thread, so element updates go through the
                    // Dispatcher.
                    MainWindow.Instance.Dispatcher.Invoke(() =>
                    {
                        Canvas.SetLeft(Image, x);
                    });
                    // Moves 0 to 5 pixels per 8 ms step, about 2.5 on average.
                    x += rnd.Next(0, 6);

                    // The width is read on each step, so resizing changes the end point. The flag
                    // alone ends the loop.
                    if (x >= MainWindow.Instance.Dispatcher.Invoke(() => MainWindow.Instance.ActualWidth))
                    {
                        MainWindow.Instance.Dispatcher.Invoke(() =>
                        {
                            MainWindow.Instance.StopAnim();
                            MainWindow.Instance.HideExtra();
                        });
                    }
                    Thread.Sleep(8);
                }
            }
        }

        public partial class MyTrickortreatHandle
        {
            private const int PumpkinHeight = 300;

            public FrameworkElement Image { get; }
            private bool _isRunning = true;

            public MyTrickortreatHandle(FrameworkElement img)
            {
                Image = img;
                int h = (int)RenvaVel.Helper.GetOwner(Image).ActualHeight/2;
                var rnd = new Random();
                // Same placement rule with 300 pixels, so the owner must be at least 300 high.
                Canvas.SetTop(Image, h + rnd.Next(-h, h - PumpkinHeight));
                var thread = new Thread(ThreadLoop);
                thread.Start();
            }

            public void Stop()
            {
                _isRunning = false;
                if (!(Image?.Parent is Panel p)) return;
                p.Children.Remove(Image);
                p.IsHitTestVisible = false;
            }
        }

        #endregion
    }
}
