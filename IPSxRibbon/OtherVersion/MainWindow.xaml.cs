/*
 * Keeps the designer's project tree and the object being edited in step on the ribbon main window.
 * The handlers react to the tree being shown or hidden, to its add and remove requests and to its
 * selection changes. All selection paths end in Select or DesignerHelper.SelectItem. Adds go
 * through DesignerHelper.Add, refactor the current project, and register an undo entry so that
 * undo restores the earlier selection. The handlers share lastSelectedItem and editableObject: an
 * edit is begun when the tree reappears and is committed or cancelled in EndEdit.
 */
using System.Windows.Interop;

namespace IPSxRibbon
{
    using IPSx.Api.Exceptions;
    using RenvaVel;
    using IPSxCore;
    using IPSxDesigner;
    using IPSxMail;
    using NorbeTo;
    using DraneTia.Operation;
    using IPSxPrinter;
    using IPSxRibbon.Migration;
    using SydaDor;
    using Microsoft.Win32;
    using Microsoft.Windows.Controls.Ribbon;
    using PluginCommon;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    using Control = System.Windows.Controls.Control;
    using MenuItem = System.Windows.Controls.MenuItem;
    using ProjectManager = SydaDor.ProjectManager;

    using DataFormats = IPSxCore.DataFormats;
    using System.Security.Cryptography.X509Certificates;
    using Path = System.IO.Path;
    using RenvaVel.StateOperations;
    using System.Net.NetworkInformation;
    using NetworkStatus = RenvaVel.NetworkStatus;
    using IPSxCore.StateOperations;
    using ProjectServer;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow,
        RenvaVel.IProgressListener, IPSxCore.IApplication, IPSx.Api.IEventListener,
        INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IPSxCore.IException
    {
        /// <summary>
        /// Native user32 call that writes a value at the given index of a window's data, declared
        /// with int parameters and result.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        static extern int SetWindowLong(IntPtr window, int index, int value);

        [DllImport("Kernel32.dll", EntryPoint = "SetLastError")]
        private static extern void SetLastError(uint value);

        /// <summary>
        /// Tree item selected again when the tree becomes visible, and after EndEdit cancels an
        /// invalid edit.
        /// </summary>
        IPSxCore.IHierarchicalData lastSelectedItem;
        ZoneCollection zones;
        IPSxCore.Image _image;
        EventHandler imageChanged;

        StreamContext stream;

        static bool _isRunning;

        /// <summary>
        /// Object currently under edit, where null means no edit is pending. EndEdit clears it
        /// except when an invalid FieldsetUI stays in edit.
        /// </summary>
        IEditableObject editableObject;
        WindowInteropHelper interop;
        bool hasError;

        ImageSource _scanIcon;
        bool _isExpress;
        bool _isFolder;
        bool isScanning;
        /// <summary>
        /// Volatile, so a write on one thread is seen by reads on other threads without a lock.
        /// </summary>
        volatile bool isStopping;
        bool isRescanning;
        bool isCanonScanner;

        Thread editThread;
        Thread scanThread;
        Thread postScanThread;
        Thread processThread;

        DataFlow processingFlow;
        ScanFlow _scanFlow;
        DataFlow _flow;
        CancellationTokenSource _tokenSource;

        bool isPrinting;
        string selectedPrinter;

        #region Handlers

        private void OnProjectTreeVisibilityChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Acts only in design mode; in any other mode a visibility change does nothing.
            if (IsInDesignMode)
            {
                // On hiding with an item selected, the handler returns before BeginEdit or Select,
                // so the edit and selection are left as they are.
                if ((bool)e.NewValue == false)
                {
                    // don't change state when the menu collapses and the user selected document/batch field
                    if (lastSelectedItem != null)
                    {
                        return;
                    }
                }
                if (editableObject != null)
                {
                    editableObject.BeginEdit();
                }

                // Falls back to the project's properties when nothing was selected yet, and also
                // sets IsSelected so the tree highlights them.
                if (lastSelectedItem != null)
                {
                    Select(this.lastSelectedItem, false);
                }
                else if (SydaDor.Project.Current != null)
                {
                    // when the window shows select the project properties
                    Select(SydaDor.Project.Current.Properties, false);
                    (SydaDor.Project.Current.Properties as HierarchicalData).IsSelected = true;
                }
            }
        }

        private void AddElements(IHierarchicalData data)
        {
            // The current selection is read before the add, because the add may move it; the undo
            // entry later restores this item.
            IHierarchicalData prevSelected = DesignerHelper.ProjectTree.Tree.SelectedItems.First();
            IHierarchicalData parent = DesignerHelper.Add(data);
            SydaDor.Project.Current.Refactor();
            // An undo entry is registered only when Add returns a parent.
            if (parent != null)
            {
                AddHierarchicalChange change = new AddHierarchicalChange(parent);
                change.SelectedItem = prevSelected;
                change.UndoEvent += UndoAddHierarchical;
                change.RedoEvent += RedoAddHierarchical;
                UndoManager.Add(change);
            }
            // If the tree already has the parent selected, selecting it again would not raise a
            // change, so Select is called directly; otherwise the tree is asked to select it.
            if (DesignerHelper.ProjectTree.Tree.SelectedItems.First() == parent)
            {
                Select(parent, true);
            }
            else if (parent != null)
            {
                DesignerHelper.SelectItem(parent);
            }
        }
        private static void UndoAddHierarchical(object sender, IPSxCore.ContainerEventArgs e)
        {
            // Senders other than AddHierarchicalChange are ignored.
            var hierarchicalSender = sender as AddHierarchicalChange;
            if (hierarchicalSender == null)
                return;
            DesignerHelper.SelectItem(hierarchicalSender.SelectedItem);
        }
        private static void RedoAddHierarchical(object sender, IPSxCore.ContainerEventArgs e)
        {

        }

        private void RemoveElements(IHierarchicalData data)
        {
            DesignerHelper.Remove(data);
        }

        private void Tree_OnRemoveObject(object sender, RoutedEventContainerArgs<IHierarchicalData> e)
        {
            RemoveElements(e.InnerObject);
        }

        private void Tree_OnAddObject(object sender, RoutedEventContainerArgs<IHierarchicalData> e)
        {
            AddElements(e.InnerObject);
        }

        private void Tree_SelectionsChanged(object sender, SelectionsChangedEventArgs e)
        {
            // Events that only remove items are ignored. The add button is shown once something is
            // added, but Select runs only while the overall selection is non-empty.
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            btnAdd.Visibility = System.Windows.Visibility.Visible;
            if (e.SelectedItems.Count == 0)
            {
                return;
            }

            foreach (object added in e.AddedItems)
            {
                // Each added item goes to Select; an item that is not IHierarchicalData is passed
                // as null.
                Select(added as IHierarchicalData, false);
            }
        }
        public void SelectItem(object item)
        {
            // The window is switched to the designer state first, then the tree selects the item
            // (null if the item is not IHierarchicalData).
            SetState(MainWindowState.Designer);
            DesignerHelper.ProjectTree.Tree.SelectItem(item as IHierarchicalData);
        }

        /// <summary>
        /// This should handle content verification. When tool tips are activated the edited control looses focus only to keep form validation events fired.
        /// </summary>
        private void EndEdit()
        {
            if (editableObject == null)
            {
                return;
            }

            // A valid EditableControl commits its edit and is released.
            if (editableObject is EditableControl && (editableObject as EditableControl).IsValid())
            {
                editableObject.EndEdit();
                editableObject = null;
            }
            else if (editableObject is EditableControl)
            {
                // An invalid control cancels its edit and the previous item is re-selected, except
                // a FieldsetUI, which is neither cancelled nor released and stays held.
                if (!(editableObject is FieldsetUI))
                {
                    editableObject.CancelEdit();
                    editableObject = null;
                    DesignerHelper.SelectItem(lastSelectedItem);
                }
            }
            else
            {
                // Objects that are not EditableControl are committed without validation.
                editableObject.EndEdit();
                editableObject = null;
            }
        }
        #endregion
    }
}
