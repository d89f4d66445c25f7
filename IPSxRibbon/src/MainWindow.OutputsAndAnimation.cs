/*
 * Builds the ribbon's output-destination menu from the current project's output types, checks the
 * enabled one, and switches the process button's icon and the page display image type to match. It
 * also runs an overlay on MainAdornerLayer. StartAnim places an image button and a custom cursor,
 * and clicking that button plays a sound or starts a one-second timer and shows a second image.
 * HideExtra clears the layer when the sound ends or the timer fires. The timer fires on a
 * thread-pool thread, so HideExtra and StopAnim re-invoke themselves on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Controls.Ribbon;
using IPSxCore;
using Page = IPSxCore.Page;
using IPSxDesigner;
using NorbeTo;
using RenvaVel;
using SydaDor;
using System.Windows.Interop;
using System.Windows.Documents.Serialization;
using System.Windows.Xps;
using System.Xml.XPath;
using System.Security.Permissions;
using IPSx.Api;
using WPFLocalizeExtension.Engine;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using Timer = System.Timers.Timer;

namespace IPSxRibbon
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
    {
        private void UpdateOutputs()
        {
            // When destinations are hidden, there is no project or it has no output types, the
            // method returns and AvailableOutputs keeps its previous contents.
            if (!ShowDestinations || Project.Current == null || Project.Current.OutputTypes.Count == 0) return;

            OutputTypeCollection outputs = Project.Current.OutputTypes;


            List<Control> items = new List<Control>();

            foreach (OutputType ot in outputs)
            {
                // Only the first destination of each output type names its menu entry, so every
                // output type must have at least one destination or indexing throws.
                string headerText = ot.Destinations[0].DisplayName;
                // The built-in "Folder" destination gets a localized header from the
                // "FolderDestination" key, but its tag below stays "folder".
                if (headerText.Equals("Folder", StringComparison.InvariantCultureIgnoreCase))
                    LocalizeDictionary.TryGetString("FolderDestination", out headerText);

                // The lowercased name is both the de-duplication key and the value
                // UpdateDestinationIcon switches on. For example, two output types going to
                // "Dropbox" produce a single "dropbox" item.
                string tag = ot.Destinations[0].DisplayName.ToLower();

                if (items.Any(i => i.Tag as string == tag))
                    continue;

                var menuItem = new RibbonMenuItem { Header = headerText, Tag = tag };
                menuItem.Click -= Output_Click;
                menuItem.Click += Output_Click;
                items.Add(menuItem);
            }

            // Each call replaces the collection with a new one instead of clearing the old one.
            AvailableOutputs = new ObservableCollection<Control>();
            if (items.Count >= 1)
            {
                foreach (Control item in items)
                {
                    AvailableOutputs.Add(item);
                }
            }

            // If no output type is enabled, the first one is enabled, so one destination always
            // ends up checked.
            if (!Project.Current.OutputTypes.Any(o => o.IsEnabled))
                Project.Current.OutputTypes[0].IsEnabled = true;

            OutputType current = Project.Current.OutputTypes.FirstOrDefault(o => o.IsEnabled);
            if (current == null)
                return;
            
            // Tags were lowercased, so the lookup compares without regard to case. For example, a
            // destination "OneDrive" finds the item tagged "onedrive".
            var rmi = AvailableOutputs.FirstOrDefault(o => ((string)o.Tag).Equals(current.Destinations[0].DisplayName, StringComparison.InvariantCultureIgnoreCase)) as RibbonMenuItem;
            if (rmi == null)
                return;

            rmi.IsChecked = true;
            UpdateDestinationIcon(rmi);
        }

        /// <summary>
        /// Maps a menu item's tag to the process button's icon resource and sets the static
        /// Page.DefaultDisplayImageType. SetCurrentValue changes the shown image without replacing
        /// any binding on the property. Box selects OcrExchangeParagraph, Dropbox selects
        /// OcrMSReaderText, and every other tag, including "folder", selects Pdf. Tags without
        /// their own case fall back to the generic process image.
        /// </summary>
        private void UpdateDestinationIcon(RibbonMenuItem rmi)
        {
            if (rmi == null) return;
            switch (rmi.Tag.ToString())
            {
                case "box":
                    btnProcess.SetCurrentValue(RibbonMenuButton.SmallImageSourceProperty, TryFindResource("BoxMetroImage") as ImageSource);
                    btnProcess.SetCurrentValue(RibbonMenuButton.LargeImageSourceProperty, TryFindResource("BoxMetroImage") as ImageSource);
                    Page.DefaultDisplayImageType = ImageType.OcrExchangeParagraph;
                    break;
                case "dropbox":
                    btnProcess.SetCurrentValue(RibbonMenuButton.SmallImageSourceProperty, TryFindResource("DropboxMetroImage") as ImageSource);
                    btnProcess.SetCurrentValue(RibbonMenuButton.LargeImageSourceProperty, TryFindResource("DropboxMetroImage") as ImageSource);
                    Page.DefaultDisplayImageType = ImageType.OcrMSReaderText;
                    break;
                case "evernote":
                    btnProcess.SetCurrentValue(RibbonMenuButton.SmallImageSourceProperty, TryFindResource("EvernoteMetroImage") as ImageSource);
                    btnProcess.SetCurrentValue(RibbonMenuButton.LargeImageSourceProperty, TryFindResource("EvernoteMetroImage") as ImageSource);
                    Page.DefaultDisplayImageType = ImageType.Pdf;
                    break;
                case "google drive":
                    btnProcess.SetCurrentValue(RibbonMenuButton.SmallImageSourceProperty, TryFindResource("GoogleDriveMetroImage") as ImageSource);
                    btnProcess.SetCurrentValue(RibbonMenuButton.LargeImageSourceProperty, TryFindResource("GoogleDriveMetroImage") as ImageSource);
                    Page.DefaultDisplayImageType = ImageType.Pdf;
                    break;
                case "onedrive":
                    btnProcess.SetCurrentValue(RibbonMenuButton.SmallImageSourceProperty, TryFindResource("OneDriveMetroImage") as ImageSource);
                    btnProcess.SetCurrentValue(RibbonMenuButton.LargeImageSourceProperty, TryFindResource("OneDriveMetroImage") as ImageSource);
                    Page.DefaultDisplayImageType = ImageType.Pdf;
                    break;
                case "sharepoint":
                    btnProcess.SetCurrentValue(RibbonMenuButton.SmallImageSourceProperty, TryFindResource("SharePointMetroImage") as ImageSource);
                    btnProcess.SetCurrentValue(RibbonMenuButton.LargeImageSourceProperty, TryFindResource("SharePointMetroImage") as ImageSource);
                    Page.DefaultDisplayImageType = ImageType.Pdf;
                    break;
                default:
                    btnProcess.SetCurrentValue(RibbonMenuButton.SmallImageSourceProperty, TryFindResource("MetroProcessImage") as ImageSource);
                    btnProcess.SetCurrentValue(RibbonMenuButton.LargeImageSourceProperty, TryFindResource("MetroProcessImage") as ImageSource);
                    Page.DefaultDisplayImageType = ImageType.Pdf;
                    break;
            }
        }

        /// <summary>
        /// Keeps the fields and operations toggles mutually exclusive, then has UpdateRightPanel
        /// rebuild the right panel with a null argument.
        /// </summary>
        private void OnFieldsChecked(object sender, RoutedEventArgs e)
        {
            btnOperations.IsChecked = false;
            UpdateRightPanel(null);
        }

        private void OnOperationsChecked(object sender, RoutedEventArgs e)
        {
            btnFields.IsChecked = false;
            UpdateRightPanel(null);
        }

        /// <summary>
        /// The sound file is looked up under the install directory's Sound folder. When it exists,
        /// the MediaElement is added to the adorner layer so it can play, and its end event
        /// triggers HideExtra.
        /// </summary>
        private void OnZombieClick(object sender, RoutedEventArgs e)
        {
            string name = Path.Combine(SystemVariables.InstallDir, "Sound", "shot.mp3");

            if (File.Exists(name))
            {
                _shot = new MediaElement
                {
                    LoadedBehavior = MediaState.Manual,
                    Source = new Uri(name)
                };

                MainAdornerLayer.Children.Add(_shot);
                _shot.Play();
                _shot.MediaEnded += OnShotEnded;
            }
            else
            {
                // With no sound file, a one-shot one-second timer hides the overlay instead. Its
                // Elapsed handler runs off the UI thread, which is why HideExtra checks dispatcher
                // access.
                _timer = new Timer(1000);
                _timer.AutoReset = false;
                _timer.Elapsed += (_, elapsed) => HideExtra();
                _timer.Start();
            }

            // The second image is placed 150 units up and left of the clicked button's Canvas
            // position, and only when the sender is a Button.
            BitmapImage image = TryFindResource("BloodImage") as BitmapImage;
            System.Windows.Controls.Image img = new System.Windows.Controls.Image { Source = image };
            MainAdornerLayer.Children.Add(img);
            MainAdornerLayer.Visibility = Visibility.Visible;
            Button btn = sender as Button;
            if (btn != null)
            {
                Canvas.SetLeft(img, Canvas.GetLeft(btn) - 150);
                Canvas.SetTop(img, Canvas.GetTop(btn) - 150);
            }

            // Stopping the animation leaves the images on the layer until HideExtra clears them.
            StopAnim();
        }

        private void OnShotEnded(object sender, RoutedEventArgs e)
        {
            HideExtra();
        }

        /// <summary>
        /// The timer is stopped and disposed before the dispatcher check. When the timer thread
        /// calls this method, the re-invoked call on the UI thread then finds _timer null.
        /// </summary>
        public void HideExtra()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }

            // Dispatcher.Invoke blocks the calling thread until the UI thread has run the method.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(HideExtra));
                return;
            }

            MainAdornerLayer.Visibility = Visibility.Collapsed;
            // Clearing removes every overlay child, including the button, the second image and the
            // MediaElement.
            MainAdornerLayer.Children.Clear();
        }

        private void StartAnim()
        {
            // A previous run's handle and overlay children are removed first, so at most one
            // button sits on the layer.
            StopAnim();

            HideExtra();

            BitmapImage image = TryFindResource("ZombieImage") as BitmapImage;
            System.Windows.Controls.Image img = new System.Windows.Controls.Image { Source = image };
            Button btn = new Button { Style = TryFindResource("NoBorderButtonStyle") as Style, Content = img };
            MainAdornerLayer.Children.Add(btn);
            MainAdornerLayer.Visibility = Visibility.Visible;
            btn.Click += OnZombieClick;
            // Hit testing is enabled on the layer so that the button can receive clicks.
            MainAdornerLayer.IsHitTestVisible = true;

            // _anim holds the handle that StopAnim later stops. A non-null value marks an active
            // animation.
            _anim = new MyZombieHandle(btn);

            // If the relative cursor resource is missing, the method returns and the window cursor
            // stays unchanged. When it is present, ForceCursor makes it override the cursors of
            // child elements.
            var info = Application.GetResourceStream(new Uri("Images/visor.cur", UriKind.Relative));
            if (info == null) return;

            Cursor = new Cursor(info.Stream);
            ForceCursor = true;
        }

        public void StopAnim()
        {
            // The method does nothing when no animation is active. This check comes before the
            // dispatcher hop, so calls from any thread return early.
            if (_anim == null) return;

            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(StopAnim));
                return;
            }

            // Clearing Cursor and ForceCursor undoes the cursor set in StartAnim before the handle
            // is stopped and released.
            Cursor = null;
            ForceCursor = false;
            _anim.Stop();
            _anim = null;
        }
    }
}
