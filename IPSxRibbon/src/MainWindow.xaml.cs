/*
 * Handles the designer's project tree in the main ribbon window. It restores a selection when the
 * tree is shown and adds or removes hierarchical elements through DesignerHelper. Each successful
 * add gets an undo record whose undo step puts the tree selection back. Tree selection changes are
 * routed into Select, and in-progress edits are committed or cancelled. Two fields carry state
 * between these handlers: lastSelectedItem is the selection to restore, and editableObject is the
 * object currently in an edit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using IPSx;
using IPSx.Api;
using IPSxCore;
using RenvaVel;
using IPSxDesigner;
using NorbeTo;
using SydaDor;
using Microsoft.Win32;
using System.Windows.Controls.Ribbon;
using Math = System.Math;
using Size = System.Drawing.Size;
using Next;
using System.Windows.Media;

namespace IPSxRibbon
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>

	public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, System.ComponentModel.INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
	{
		#region Types
		#endregion

		#region Private variables
		/// <summary>
		/// Item restored when the project tree becomes visible, and reselected when EndEdit cancels
		/// an invalid edit.
		/// </summary>
		private IHierarchicalData lastSelectedItem;
		private ZoneCollection zones;
		private IPSxCore.Image _image;
		#endregion

		#region Public properties


		#endregion

		#region Public events

		// Current image has changed.
		private EventHandler imageChanged;
		private StreamContext stream;
		#endregion

		#region State
		private static bool _isRunning;
		/// <summary>
		/// Object currently in an edit. BeginEdit is called on it when the tree is shown, and
		/// EndEdit releases it (sets it to null) except for an invalid FieldsetUI.
		/// </summary>
		private System.ComponentModel.IEditableObject editableObject;
		private WindowInteropHelper interop;
		private bool hasError;
		private ImageSource _scanIcon;
		private bool _isExpress;
		private bool _isFolder;
		private bool isScanning;
		private volatile bool isStopping;
		private bool isRescanning;
		private bool isCanonScanner;
		private System.Threading.Thread editThread;
		private System.Threading.Thread scanThread;
		private System.Threading.Thread processThread;
		private DataFlow processingFlow;
		private DataFlow _flow;
		private bool isPrinting;
		private string selectedPrinter;
		private List<Node> nodesToProcess;
		private List<Node> emptyBatches;
		private bool _showProcessGear;
		private IntPtr windowHandle;
		public eMessageBoxResult lastResult;
		private readonly List<Node> _captureBatches;
		private DateTime _startRescan;
		private List<Node> _nodes;
		private bool _final;
		private Node[] _clipboard;
		private bool isCreating;
		private bool isDeleting;
		private bool isCopy;
		private readonly AutoResetEvent _autoUpdate;
		private readonly ManualResetEvent _dataUpdate;
		private readonly AutoResetEvent _dataUpdateDone;
		private readonly ManualResetEvent _doProjectNavigatorUpdate;
		private System.Threading.Thread _updateThread;
		private ProjectManager _updater;
		private InterprocessCounter _backgroundActivityCounter;
		private bool _isSaving;
		private int _batchReadyCount;
		private readonly List<WeakReference> _history;
		private int historyIndex;
		private static Field _focusedField;
		private bool _importExportPermission;
		private bool _processPermission;
		private bool _showVerify;
		private bool _scanPermission;
		private bool _settingsPermission;
		private bool _createPermission;
		private bool _deletePermission;
		private bool _undeletePermission;
		private bool _splitPermission;
		private bool _cutPermission;
		private bool _copyPermission;
		private bool _pastePermission;
		private bool _mergePermission;
		private bool _reorderPermission;
		private bool _swapPermission;
		private bool _attachPermission;
		private bool _detachPermission;
		private bool _rotatePermission;
		private bool _cropPermission;
		private bool _fillPermission;
		private bool _designPermission;
		private bool _customizePermission;
		private bool _createProjectPermission;
		private bool _deleteProjectPermission;
		private Dictionary<string, Dictionary<string, MethodInfo>> PluginMethods;
		private Dictionary<string, object> PluginObjects;
		private readonly List<ManagedProjectTO> _templates;
		private static string _destinationFolder;
		private Node document;
		private int pageLast;
		private bool isRefreshing;
		private MainWindowState _state;
		private System.Windows.WindowState windowState;
		private HwndSource hwndSource;
		private static Int32Size minSize;
		private static Int32Size maxSize;
		private static InputScanFactory twainFactory;
		private static int cmdInterProcess;
		private Node root;
		private ManagedProjectErrorDispatcher _managedProjectErrorDispatcher;
		private const int updateTimeout = 10000;
		private string _runFile;
		private IList<IPSxCore.Settings> Inputs;
		private AutomaticOptions cmdOptions;
		private CountDownControl countDownControl;
		private InputScanSettings scanSettings;
		private bool doPause;
		private Storyboard animOnClose;
		private const int GWL_USERDATA = -21;
		private IEnumerable _availableScanModes;
		private ObservableCollection<System.Windows.Controls.Control> availableInputs;
		private ObservableCollection<System.Windows.Controls.Control> availableOutputs;
		private System.Windows.Controls.MenuItem addProjectMenuItem;
		private System.Windows.Controls.MenuItem setAsDefaultItem;
		private System.Windows.Controls.Separator setAsDefaultSeparator;
		private bool _treeHasFocus;
		private RibbonTab _lastTabInDesignerMode;
		private RibbonTab _lastTabInNavigationMode;
		private Visibility speedoVisibility;
		private RenvaVel.Tool lastDesignerTool;
		private string _designerPath;
		private IHierarchicalData lastOperationTreeSelection;
		private Visibility imageViewerVisibility;
		private bool highlighterState;
		private IPSxCore.Image lastImageInViewer;
		private int designerAngle;
		private bool _isClosing;
		private ManagedProjectTO _lastProject;
		private bool _isInitializing;
		private bool _hasScanModule;
		private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
		private bool isScanConfiguring;
		private bool disableUsingTree;
		private string lastTag;
		private bool isFileMenuOpened;
		private MainWindow.MyZombieHandle _anim;
		private System.Timers.Timer _timer;
		private MediaElement _shot;
		#endregion

		/// <summary>
		/// The value parameter is declared as int, so only 32-bit values can be passed through this
		/// binding.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SetWindowLong")]
		private static extern int SetWindowLong(IntPtr window, int index, int value);

		[DllImport("Kernel32.dll", EntryPoint = "SetLastError")]
		private static extern void SetLastError(uint value);


		/// <summary>
		/// Acts only in design mode. NewValue is cast directly to bool, so a non-bool value throws
		/// InvalidCastException.
		/// </summary>
		private void OnProjectTreeVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!IsInDesignMode)
				return;
			
			var visibility = (bool) e.NewValue;
			// Hiding the tree while an item is remembered does nothing. Hiding it with no
			// remembered item still falls through to the project-properties selection below.
			if (!visibility && lastSelectedItem != null)
				return;
			if (editableObject != null) editableObject.BeginEdit();
			if (lastSelectedItem != null)
			{
				// A remembered item takes priority over the project properties and ends the
				// handler here.
				Select(lastSelectedItem, false);
				return;
			}
			// With no remembered item, the current project's Properties node is selected. If there
			// is no current project, nothing is selected.
			var current = Project.Current;
			if (current != null)
			{
				Select(current.Properties, false);
				// Also sets the node's own IsSelected flag, in addition to passing it to Select.
				current.Properties.IsSelected = true;
			}
			
		}

		private void AddElements(IHierarchicalData data)
		{
			// Captured before the add so that undo can restore the previous selection. First()
			// throws InvalidOperationException if the tree has no selection.
			var selectedItem = DesignerHelper.ProjectTree.Tree.SelectedItems.First();
			// update project
			var item = DesignerHelper.Add(data);
			// Refactor runs on every add, even when Add returned null, and assumes Project.Current
			// is not null.
			Project.Current.Refactor();

			// add to undo manager
            if (item != null)
            {
                // An undo record is made only when Add returns the new item. Null leaves nothing
                // to undo.
                AddHierarchicalChange addChange = new AddHierarchicalChange(item)
                {
                    SelectedItem = selectedItem
                };
                // Undo only moves the tree selection back to the item captured before the add. The
                // redo handler attached on the next line does nothing.
                addChange.UndoEvent += UndoAddHierarchical;
                addChange.RedoEvent += RedoAddHierarchical;
                UndoManager.Add(addChange);
            }

			// If the new item is already the tree's selection, it is selected directly.
			// Otherwise the helper moves the tree selection to it.
			if(DesignerHelper.ProjectTree.Tree.SelectedItems.First() == item)
				Select(item, true);
			else
			{
				// If Add returned null and it differs from the tree's selection, the selection is
				// left unchanged.
				if(item != null)
					DesignerHelper.SelectItem(item);
			}
			
		}
	

		/// <summary>
		/// Senders other than AddHierarchicalChange are ignored. Only the selection is restored
		/// here; the added item is not removed by this handler.
		/// </summary>
		private static void UndoAddHierarchical(object sender, ContainerEventArgs e)
		{
			if (!(sender is AddHierarchicalChange change))
				return;
			DesignerHelper.SelectItem(change.SelectedItem);
		}

		/// <summary>
		/// Empty handler, so redoing an add performs no action through this event.
		/// </summary>
		private static void RedoAddHierarchical(object sender, ContainerEventArgs e)
		{
		}

		private void RemoveElements(IHierarchicalData data)
		{
			// Removal goes straight to the helper, and unlike AddElements no undo record is
			// created here.
			DesignerHelper.Remove(data);
		}

		private void Tree_OnRemoveObject(object sender, RoutedEventContainerArgs<IHierarchicalData> e)
		{
			// Routed tree event for removal, forwarded with the wrapped hierarchical object.
			RemoveElements(e.InnerObject);
		}

		private void Tree_OnAddObject(object sender, RoutedEventContainerArgs<IHierarchicalData> e)
		{
			// Routed tree event for addition; the undo record is built in AddElements.
			AddElements(e.InnerObject);
		}

		private void Tree_SelectionsChanged(object sender, SelectionsChangedEventArgs e)
		{
			// if something selected
			if (e.AddedItems.Count == 0)
				return;

			var added = e.AddedItems[0];

			// The add button is shown whenever something was added, even if the checks below
			// return early.
			btnAdd.Visibility = Visibility.Visible;

			// With additions but an empty overall selection, nothing is passed to Select.
			if (e.SelectedItems.Count == 0)
				return;

			foreach (var item in e.AddedItems)
			{
				// The as cast yields null for items that are not IHierarchicalData, and that null
				// is still passed to Select.
				Select(item as IHierarchicalData, false);
			}
		}

		/// <summary>
		/// Selects an item in the designer tree.
		/// </summary>
		public void SelectItem(object item)
		{
			// Switches the window to designer state before selecting, so the designer tree is the
			// active view. A non-IHierarchicalData item reaches the tree as null.
			SetState(MainWindowState.Designer);
			DesignerHelper.ProjectTree.Tree.SelectItem(item as IHierarchicalData);
		}

		/// <summary>
		///     End edit if there is editing mode.
		/// </summary>
		private void EndEdit()
		{
			// No-op when nothing is being edited, so repeated calls are harmless.
			if (editableObject == null) return;

			// a normal editing
			if (editableObject is EditableControl && (editableObject as EditableControl).IsValid())
			{
				// A valid EditableControl is committed and released.
				editableObject.EndEdit();
				editableObject = null;
				return;
			}
			
			// invalid editable control
			if (editableObject is EditableControl)
			{
				// An invalid FieldsetUI is neither cancelled nor released. It stays the edit
				// target, so a later EndEdit call tries again.
				if (editableObject is FieldsetUI)
				{
					return;
				}

				// Any other invalid control discards its changes, is released, and the tree
				// selection goes back to lastSelectedItem.
				editableObject.CancelEdit();
				editableObject = null;

				DesignerHelper.SelectItem(lastSelectedItem);
				return;
			}

			// similar editing
			editableObject.EndEdit();
			// IEditableObject implementations that are not EditableControl are committed without
			// any validity check and then released.
			editableObject = null;
		}

	}
}
