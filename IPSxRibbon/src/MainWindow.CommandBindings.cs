/*
 * Connects the window's routed commands to the MainWindow handler and predicate methods that carry
 * out each action. Bindings added to this window's CommandBindings answer only when a command
 * routes through this window. Bindings passed to CommandManager.RegisterClassCommandBinding attach
 * to the Window type itself, so they answer for commands routed through any Window in the process.
 * Their handlers are this instance's methods, or lambdas that capture this instance, so they still
 * act on this MainWindow. Many commands share one handler or one predicate, so aliases such as
 * page, image and sample stepping, or ribbon and tree-menu clipboard actions, behave identically
 * and are enabled together.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Controls.Ribbon;
using IPSxCore;
using IPSx.Api;
using IPSxDesigner;
using NorbeTo;
using RenvaVel;
using SydaDor;
using NavigationCommands = RenvaVel.NavigationCommands;

namespace IPSxRibbon
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
    {
        /// <summary>
        /// WPF re-runs every CanExecute predicate registered here on each command requery, such as
        /// after input or a focus change, so enabled states follow the current window state without
        /// explicit refresh calls.
        /// </summary>
        private void SetCommandBindings()
        {
            // These four designer commands have no CanExecute predicate, and a WPF CommandBinding
            // with only an Executed handler reports the command as executable, so these stay
            // enabled.
            CommandBindings.Add(new CommandBinding(DesignerCommands.OpenCreate, OpenCreatePane));
            CommandBindings.Add(new CommandBinding(DesignerCommands.OpenOpen, OpenOpenPane));
            CommandBindings.Add(new CommandBinding(DesignerCommands.OpenManage, OpenManagePane));
            CommandBindings.Add(new CommandBinding(DesignerCommands.OpenFileMenu, OpenFileMenu));
            // Each view mode and each check mode gets its own predicate rather than a shared one,
            // so every mode can be enabled or disabled on its own.
            CommandBindings.Add(new CommandBinding(ViewerCommands.ShowColor, OnShowColor, CanShowColor));
            CommandBindings.Add(new CommandBinding(ViewerCommands.ShowGrayscale, OnShowGrayscale, CanShowGrayscale));
            CommandBindings.Add(new CommandBinding(ViewerCommands.ShowBlackAndWhite, OnShowBlackAndWhite, CanShowBlackAndWhite));
            CommandBindings.Add(new CommandBinding(ViewerCommands.CheckColor, OnCheckColor, CanCheckColor));
            CommandBindings.Add(new CommandBinding(ViewerCommands.CheckGrayscale, OnCheckGrayscale, CanCheckGrayscale));
            CommandBindings.Add(new CommandBinding(ViewerCommands.CheckBlackAndWhite, OnCheckBlackAndWhite, CanCheckBlackAndWhite));
            // IsReady is reused as the predicate for several unrelated commands (file menu,
            // check-out, leak verification, scanner selection), so a change to it enables or
            // disables all of them together.
            CommandBindings.Add(new CommandBinding(Commands.OpenFileMenu, OnOpenFileMenu, IsReady));
            // Exit has no predicate, so it is always enabled, and Application.Current.Shutdown
            // ends the whole application rather than closing only this window.
            CommandBindings.Add(new CommandBinding(Commands.Exit.Command,
                (object o, ExecutedRoutedEventArgs e) =>
                    {
                        Application.Current.Shutdown();
                    }));
            CommandBindings.Add(new CommandBinding(ExtractDataCommands.Analyze, OnAnalyze, CanAnalyze));
            CommandBindings.Add(new CommandBinding(ExecCommands.CheckOut, OnCheckOut, IsReady));
            CommandBindings.Add(new CommandBinding(Commands.VerifyLeak.Command, OnVerifyLeak, IsReady));
            // Save and SaveAs share CanSave, and Print and PrintPreview share CanPrint, so each
            // pair is enabled or disabled as one.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, OnSave, CanSave));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, OnSaveAs, CanSave));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Print, OnPrint, CanPrint));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.PrintPreview, OnPrintPreview, CanPrint));
            // CancelPrint is gated by IsPrinting instead of CanPrint, so it is enabled only when
            // IsPrinting returns true.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.CancelPrint, OnCancelPrint, IsPrinting));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, OnHelp));
            // InputGestures belongs to the static ApplicationCommands.Help object, so this F1
            // gesture applies throughout the application, and each run of SetCommandBindings
            // appends another entry to that collection.
            ApplicationCommands.Help.InputGestures.Add(new KeyGesture(Key.F1, ModifierKeys.None, "F1"));
            // Navigation / display
            CommandBindings.Add(new CommandBinding(Commands.ShowDesigner.Command, OnShowDesigner, CanShowDesigner));
            // Unlike ShowDesigner, ShowNavigator has no predicate, so it is always executable.
            CommandBindings.Add(new CommandBinding(Commands.ShowNavigator.Command, OnShowNavigator));
            // Most Commands members are passed through their Command property, but ChangeUser is
            // passed as it is, so it must itself be an ICommand to fit the CommandBinding
            // constructor.
            CommandBindings.Add(new CommandBinding(Commands.ChangeUser, OnChangeUser, CanChangeUser));
            // Items commands
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.Create,
                (object o, ExecutedRoutedEventArgs e) =>
                    {
                        // This class binding's lambda captures this MainWindow, so a Create
                        // command raised in any Window runs this instance's OnCreate for a
                        // Fileset.
                        OnCreate(ItemType.Fileset, false);
                    },
                (object o, CanExecuteRoutedEventArgs e) =>
                    {
                        e.CanExecute = CanCreate(ItemType.Fileset);
                    }));
            // CreateBatch makes exactly the same OnCreate call and uses the same CanCreate check
            // as Create, so the two commands act the same.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.CreateBatch,
                (object o, ExecutedRoutedEventArgs e) =>
                    {
                        OnCreate(ItemType.Fileset, false);
                    },
                (object o, CanExecuteRoutedEventArgs e) =>
                    {
                        e.CanExecute = CanCreate(ItemType.Fileset);
                    }));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.CreateDocument,
                (object o, ExecutedRoutedEventArgs e) =>
                    {
                        // CreateDocument differs from Create only in the item type, passing
                        // ItemType.Module to both OnCreate and CanCreate.
                        OnCreate(ItemType.Module, false);
                    },
                (object o, CanExecuteRoutedEventArgs e) =>
                    {
                        e.CanExecute = CanCreate(ItemType.Module);
                    }));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.Rename, OnRename, CanRename));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.Rescan, OnRescan, CanRescan));
            // UndoRescan runs Revert, and its enabled state comes from CanProcess, not from
            // CanRescan.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.UndoRescan,
                (object o, ExecutedRoutedEventArgs e) =>
                    {
                        Revert();
                    },
                CanProcess));
            // Each of these item commands pairs its handler with its own predicate, so each one,
            // such as detaching a page, can be disabled on its own while its counterpart stays
            // available.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.AttachPage, OnAttach, CanAttach));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.DetachPage, OnDetach, CanDetach));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.Check, OnCheck, CanCheck));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.Uncheck, OnUncheck, CanUncheck));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.Separate, OnSeparate, CanSeparate));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.SeparateHere, OnSeparateHere, CanSeparateHere));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.CollatePrevious, OnCollatePrevious, CanCollatePrevious));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.Collate, OnCollate, CanCollate));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.Merge, OnMerge, CanMerge));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.MergePrev, OnMergePrev, CanMergePrev));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.MergeNext, OnMergeNext, CanMergeNext));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.Reorder, OnReorder, CanReorder));
            // The Swap commands and Sort are instance bindings, unlike the class-bound item
            // commands around them, so they respond only when the command routes through this
            // window's element tree.
            CommandBindings.Add(new CommandBinding(ItemsCommands.Swap, OnSwap, CanSwap));
            CommandBindings.Add(new CommandBinding(ItemsCommands.SwapSides, OnSwapSides, CanSwapSides));
            CommandBindings.Add(new CommandBinding(ItemsCommands.SwapPages, OnSwapPages, CanSwapPages));
            CommandBindings.Add(new CommandBinding(ItemsCommands.SwapPagesAndSides, OnSwapPagesAndSides, CanSwapPagesAndSides));
            CommandBindings.Add(new CommandBinding(ItemsCommands.Sort, OnSort, CanSort));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.Delete, OnDelete, CanDelete));
            // CancelCut is enabled exactly when HasClipboard returns true.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.CancelCut, OnCancelCut, HasClipboard));
            // These class bindings use the standard ApplicationCommands, so their default keyboard
            // gestures raised in any Window reach this instance's handlers, unless a focused
            // control with its own clipboard bindings, such as a TextBox, handles the command
            // first.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ApplicationCommands.Cut, OnCut, CanCut));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ApplicationCommands.Copy, OnCopy, CanCopy));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ApplicationCommands.Paste, OnPaste, CanPaste));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ApplicationCommands.SelectAll, OnSelectAll, CanSelectAll));
            // Navigation
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(NavigationCommands.BrowseBack, OnBrowseBack, (sender, e) => { e.CanExecute = historyIndex > 0; }));
            // Back and forward read the shared history list: back needs historyIndex above 0, and
            // forward needs it below the last index. With three entries and historyIndex 1 both
            // are enabled, at 0 only forward, and at 2 only back. NavigationCommands resolves to
            // the RenvaVel class through the using alias, not to the WPF class of that name.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(NavigationCommands.BrowseForward, OnBrowseForward, (sender, e) => { e.CanExecute = historyIndex < _history.Count - 1; }));
            // Up is enabled only when HasParent returns true.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(NavigationCommands.Up, UpCmd_Executed, HasParent));
            // These four page-stepping pairs are class bindings; the image commands after them
            // reuse the same handler and predicate pairs.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(NavigationCommands.FirstPage, FirstPageCmd_Executed, FirstPage_CanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(NavigationCommands.PrevPage, PrevPageCmd_Executed, PrevPage_CanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(NavigationCommands.NextPage, NextPageCmd_Executed, NextPage_CanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(NavigationCommands.LastPage, LastPageCmd_Executed, LastPage_CanExecute));
            // Image stepping reuses the page handlers, so moving by image and moving by page run
            // the same code, but these are instance bindings, so they respond only within this
            // window.
            CommandBindings.Add(new CommandBinding(NavigationCommands.FirstImage, FirstPageCmd_Executed, FirstPage_CanExecute));
            CommandBindings.Add(new CommandBinding(NavigationCommands.PrevImage, PrevPageCmd_Executed, PrevPage_CanExecute));
            CommandBindings.Add(new CommandBinding(NavigationCommands.NextImage, NextPageCmd_Executed, NextPage_CanExecute));
            CommandBindings.Add(new CommandBinding(NavigationCommands.LastImage, LastPageCmd_Executed, LastPage_CanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(FieldsetCommands.CreateField, CreateFieldCmd_Executed, CreateFieldCmd_CanExecute));
            // These move and field-navigation commands have no predicate, so WPF reports them as
            // executable in every Window.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ViewerCommands.MoveLeft, OnMoveLeft));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ViewerCommands.MoveRight, OnMoveRight));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(NavigationCommands.PrevField, OnGotoPrevField));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(NavigationCommands.NextField, OnGotoNextField));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(NavigationCommands.PrevInvalidField, PrevInvalidFieldCmd_Executed));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(NavigationCommands.NextInvalidField, NextInvalidFieldCmd_Executed));
            // Zoom in and zoom out share CanZoom, while the four preset zoom modes after them
            // share CanFit.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(Commands.ZoomIncrease.Command, OnZoomIn, CanZoom));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(Commands.ZoomDecrease.Command, OnZoomOut, CanZoom));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ViewerCommands.ZoomActualSize,
                (object o, ExecutedRoutedEventArgs e) =>
                    {
                        // Each preset lambda assigns one Zoom value to ImageView.Zoom; the four
                        // presets differ only in that value.
                        ImageView.Zoom = Zoom.ActualSize;
                    },
                CanFit));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ViewerCommands.ZoomFitPage,
                (object o, ExecutedRoutedEventArgs e) =>
                    {
                        ImageView.Zoom = Zoom.FitPage;
                    },
                CanFit));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ViewerCommands.ZoomFitWidth,
                (object o, ExecutedRoutedEventArgs e) =>
                    {
                        ImageView.Zoom = Zoom.FitWidth;
                    },
                CanFit));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ViewerCommands.ZoomFitHeight,
                (object o, ExecutedRoutedEventArgs e) =>
                    {
                        ImageView.Zoom = Zoom.FitHeight;
                    },
                CanFit));
            // SetSource has its own predicate, while Scan, InsertAfter, InsertBefore and Attach
            // all share CanScan, so every acquisition command turns on and off together; Stop uses
            // CanStop.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ScannerCommands.SetSource, OnSetSource, CanSetSource));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ScannerCommands.Scan, OnScan, CanScan));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ScannerCommands.InsertAfter, OnInsertAfter, CanScan));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ScannerCommands.InsertBefore, OnInsertBefore, CanScan));
            // ScannerCommands.Attach is bound to OnAttachCmd_Executed and is a separate command
            // from ItemsCommands.AttachPage, which is bound to OnAttach.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ScannerCommands.Attach, OnAttachCmd_Executed, CanScan));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ScannerCommands.Stop, OnStop, CanStop));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ScannerCommands.Settings, ScannerSettingsCmd_Executed,
                (object o, CanExecuteRoutedEventArgs e) =>
                    {
                        // All three conditions must hold: the window is ready, SettingsPermission
                        // is true, and the file menu is closed. With permission granted but
                        // isFileMenuOpened true, for example, the command is disabled.
                        e.CanExecute = IsReady() && SettingsPermission && !isFileMenuOpened;
                    }));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ScannerCommands.Select, OnScannerSelect, IsReady));
            // The three manual rotations share CanRotate, while RotateAuto has its own
            // CanAutoRotate, so automatic rotation can be disabled while manual rotation stays
            // available.
            CommandBindings.Add(new CommandBinding(ItemsCommands.Rotate180, OnRotate180, CanRotate));
            CommandBindings.Add(new CommandBinding(ItemsCommands.RotateLeft, OnRotateLeft, CanRotate));
            CommandBindings.Add(new CommandBinding(ItemsCommands.RotateRight, OnRotateRight, CanRotate));
            CommandBindings.Add(new CommandBinding(ItemsCommands.RotateAuto, OnRotateAuto, CanAutoRotate));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.Undelete, OnUndelete, CanUndelete));
            // Export and ExportAll use separate predicates, so exporting the current selection and
            // exporting everything can be enabled independently.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.Export, OnExport, CanExport));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.ExportAll, OnExportAll, CanExportAll));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.Discard, OnDiscard, CanDiscard));
            // SwitchSkipVerify has no predicate, so it stays enabled in every Window.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ItemsCommands.SwitchSkipVerify, OnSwitchSkipVerify));
            CommandBindings.Add(new CommandBinding(DesignerCommands.Add, OnAdd, CanAdd));
            CommandBindings.Add(new CommandBinding(DesignerCommands.ShowWizard, ShowWizard, CanShowWizard));
            // These link commands all share CanShowLinks, so they are enabled or disabled as a
            // group.
            CommandBindings.Add(new CommandBinding(DesignerCommands.ShowVideo, ShowVideo, CanShowLinks));
            CommandBindings.Add(new CommandBinding(DesignerCommands.ShowSupport, ShowSupport, CanShowLinks));
            CommandBindings.Add(new CommandBinding(DesignerCommands.ShowFeedback, ShowFeedback, CanShowLinks));
            CommandBindings.Add(new CommandBinding(DesignerCommands.ShowRefill, ShowRefill, CanShowLinks));
            CommandBindings.Add(new CommandBinding(DesignerCommands.ShowUpdate, ShowUpdate, CanShowLinks));
            CommandBindings.Add(new CommandBinding(DesignerCommands.ShowUpgrade, ShowUpgrade, CanShowLinks));
            // Undo and Redo use the standard ApplicationCommands as instance bindings, so a
            // focused control that handles these commands itself takes them before they reach the
            // lambdas that call this window's Undo and Redo.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, (object o, ExecutedRoutedEventArgs e) =>
                {
                    Undo();
                }, CanUndo));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, (object o, ExecutedRoutedEventArgs e) =>
                {
                    Redo();
                }, CanRedo));
            // extraction
            CommandBindings.Add(new CommandBinding(ExtractDataCommands.AddZoneToCurrent, OnAddZoneToCurrent, CanAddZoneToCurrent));
            CommandBindings.Add(new CommandBinding(ZoneCommands.ZoneWizard, zoneWizard_Executed, zoneWizard_CanExecute));
            // ShortcutOperations has no predicate and is always executable.
            CommandBindings.Add(new CommandBinding(NavigationCommands.ShortcutOperations, OnShortcutOperations_Click));
            // The designer tree's right-click menu (SetProjectTreeMenu) gives these commands.
            CommandBindings.Add(new CommandBinding(Commands.Cut.Command, OnCut, CanCut));
            // The tree-menu clipboard commands reuse the same handlers and predicates as the
            // ApplicationCommands clipboard class bindings, and Erase reuses the Delete pair, so
            // the menu and keyboard paths behave the same.
            CommandBindings.Add(new CommandBinding(Commands.Copy.Command, OnCopy, CanCopy));
            CommandBindings.Add(new CommandBinding(Commands.Paste.Command, OnPaste, CanPaste));
            CommandBindings.Add(new CommandBinding(Commands.Erase.Command, OnDelete, CanDelete));
            // The expand and collapse commands have no predicate, so they are always enabled.
            CommandBindings.Add(new CommandBinding(Commands.Expand.Command, OnExpand));
            CommandBindings.Add(new CommandBinding(Commands.ExpandAll.Command, OnExpandAll));
            CommandBindings.Add(new CommandBinding(Commands.Collapse.Command, OnCollapse));
            CommandBindings.Add(new CommandBinding(Commands.CollapseAll.Command, OnCollapseAll));
            CommandBindings.Add(new CommandBinding(Commands.ShowVerify.Command, OnVerify, CanVerify));
            CommandBindings.Add(new CommandBinding(Commands.LaunchMasterData.Command, OnLaunchMasterData));
            // There is no Executed handler: the command only enables its menu item, whose
            // sub-items (AvailableOutputs) set the destination (Output_Click).
            CommandBindings.Add(new CommandBinding(ExportCommands.SetDestination, null, CanSetDestination));
            // Unlike SetDestination, DestinationSettings has an Executed handler,
            // OnConfigureDestination, together with its own predicate.
            CommandBindings.Add(new CommandBinding(ExportCommands.DestinationSettings, OnConfigureDestination, CanConfigureDestination));
            CommandBindings.Add(new CommandBinding(Commands.SwitchService.Command, OnSwitchService, CanSwitchService));
            // SwitchComponentTabCommand is passed directly as an ICommand and has no predicate, so
            // it is always executable.
            CommandBindings.Add(new CommandBinding(Commands.SwitchComponentTabCommand, OnSwitchTab));
            // NextSample and PreviousSample reuse the page-stepping handlers and predicates,
            // making them one more alias, beside the page and image commands, for the same
            // navigation.
            CommandBindings.Add(new CommandBinding(Commands.NextSample.Command, NextPageCmd_Executed, NextPage_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.PreviousSample.Command, PrevPageCmd_Executed, PrevPage_CanExecute));
        }
    }
}
