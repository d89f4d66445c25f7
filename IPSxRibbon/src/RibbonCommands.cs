/*
 * Declares the application's routed UI commands as static fields grouped by area, each built by
 * one factory that uses a single string as both the command's Name and the key of its localized
 * label. The commands carry no behaviour of their own: a button or menu raises one, WPF routes it
 * up from the focused element, and the CommandBindings the window registers decide CanExecute and
 * Executed. Each field has a static readonly initializer, so all commands of a group are created
 * together when that group's type is initialized, and each label is fixed at that moment.
 */
using System.Windows.Input;
using WPFLocalizeExtension.Engine;

namespace IPSxRibbon
{
    /// <summary>
    /// The commands of the ribbon's buttons and menus; the window binds what they do
    /// (SetCommandBindings). The label is the string of the command's name.
    /// </summary>
    internal static class RibbonCommand
    {
        /// <summary>
        /// The owner passed is always the declaring group's own type, so a command's OwnerType
        /// tells which group declared it.
        /// </summary>
        internal static RoutedUICommand Create(string name, System.Type owner)
        {
            // The label is read once, here, in the localization engine's current culture, and the
            // string is stored as the command's Text; a culture switched after a group's type was
            // initialized leaves that group's labels in the earlier language. Changing the name
            // string changes both the lookup key and the command's Name, while the C# field name
            // plays no part in either.
            return new RoutedUICommand(LocalizeDictionary.GetString(name), name, owner);
        }
    }

    /// <summary>Commands on batches, documents and pages.</summary>
    public static class ItemsCommands
    {
        /// <summary>
        /// Every name string in this group matches its field name, so a field's label key can be
        /// found from the field name alone. The group's commands are all created no later than the
        /// first access to any ItemsCommands field.
        /// </summary>
        public static readonly RoutedUICommand Create = RibbonCommand.Create("Create", typeof(ItemsCommands));
        public static readonly RoutedUICommand CreateBatch = RibbonCommand.Create("CreateBatch", typeof(ItemsCommands));
        public static readonly RoutedUICommand CreateDocument = RibbonCommand.Create("CreateDocument", typeof(ItemsCommands));
        public static readonly RoutedUICommand Rename = RibbonCommand.Create("Rename", typeof(ItemsCommands));
        public static readonly RoutedUICommand Delete = RibbonCommand.Create("Delete", typeof(ItemsCommands));
        public static readonly RoutedUICommand Undelete = RibbonCommand.Create("Undelete", typeof(ItemsCommands));
        public static readonly RoutedUICommand Discard = RibbonCommand.Create("Discard", typeof(ItemsCommands));
        public static readonly RoutedUICommand Rescan = RibbonCommand.Create("Rescan", typeof(ItemsCommands));
        public static readonly RoutedUICommand UndoRescan = RibbonCommand.Create("UndoRescan", typeof(ItemsCommands));
        public static readonly RoutedUICommand AttachPage = RibbonCommand.Create("AttachPage", typeof(ItemsCommands));
        public static readonly RoutedUICommand DetachPage = RibbonCommand.Create("DetachPage", typeof(ItemsCommands));
        public static readonly RoutedUICommand Check = RibbonCommand.Create("Check", typeof(ItemsCommands));
        public static readonly RoutedUICommand Uncheck = RibbonCommand.Create("Uncheck", typeof(ItemsCommands));
        public static readonly RoutedUICommand Separate = RibbonCommand.Create("Separate", typeof(ItemsCommands));
        public static readonly RoutedUICommand SeparateHere = RibbonCommand.Create("SeparateHere", typeof(ItemsCommands));
        public static readonly RoutedUICommand Collate = RibbonCommand.Create("Collate", typeof(ItemsCommands));
        public static readonly RoutedUICommand CollatePrevious = RibbonCommand.Create("CollatePrevious", typeof(ItemsCommands));
        public static readonly RoutedUICommand Merge = RibbonCommand.Create("Merge", typeof(ItemsCommands));
        public static readonly RoutedUICommand MergePrev = RibbonCommand.Create("MergePrev", typeof(ItemsCommands));
        public static readonly RoutedUICommand MergeNext = RibbonCommand.Create("MergeNext", typeof(ItemsCommands));
        /// <summary>
        /// ReorderSettings builds the sequences used with this command, where element i is the new
        /// position of child i. For four pages in Asc mode, BuildAutoSequence gives [0, 2, 1, 3]:
        /// child 1 moves to position 2 and child 2 to position 1, while children 0 and 3 stay in
        /// place.
        /// </summary>
        public static readonly RoutedUICommand Reorder = RibbonCommand.Create("Reorder", typeof(ItemsCommands));
        public static readonly RoutedUICommand Sort = RibbonCommand.Create("Sort", typeof(ItemsCommands));
        public static readonly RoutedUICommand Swap = RibbonCommand.Create("Swap", typeof(ItemsCommands));
        public static readonly RoutedUICommand SwapSides = RibbonCommand.Create("SwapSides", typeof(ItemsCommands));
        public static readonly RoutedUICommand SwapPages = RibbonCommand.Create("SwapPages", typeof(ItemsCommands));
        public static readonly RoutedUICommand SwapPagesAndSides = RibbonCommand.Create("SwapPagesAndSides", typeof(ItemsCommands));
        public static readonly RoutedUICommand Rotate = RibbonCommand.Create("Rotate", typeof(ItemsCommands));
        public static readonly RoutedUICommand RotateLeft = RibbonCommand.Create("RotateLeft", typeof(ItemsCommands));
        public static readonly RoutedUICommand RotateRight = RibbonCommand.Create("RotateRight", typeof(ItemsCommands));
        public static readonly RoutedUICommand Rotate180 = RibbonCommand.Create("Rotate180", typeof(ItemsCommands));
        public static readonly RoutedUICommand RotateAuto = RibbonCommand.Create("RotateAuto", typeof(ItemsCommands));
        public static readonly RoutedUICommand CancelCut = RibbonCommand.Create("CancelCut", typeof(ItemsCommands));
        public static readonly RoutedUICommand Export = RibbonCommand.Create("Export", typeof(ItemsCommands));
        public static readonly RoutedUICommand ExportAll = RibbonCommand.Create("ExportAll", typeof(ItemsCommands));
        public static readonly RoutedUICommand SwitchSkipVerify = RibbonCommand.Create("SwitchSkipVerify", typeof(ItemsCommands));
    }

    /// <summary>Commands of the application menu panes, the help links and the designer.</summary>
    public static class DesignerCommands
    {
        /// <summary>
        /// These commands depend on the window's bindings like every other group. If a command here
        /// has no binding, a button that uses it is shown disabled, because CanExecute finds no
        /// handler on the route.
        /// </summary>
        public static readonly RoutedUICommand Add = RibbonCommand.Create("Add", typeof(DesignerCommands));
        public static readonly RoutedUICommand ShowWizard = RibbonCommand.Create("ShowWizard", typeof(DesignerCommands));
        public static readonly RoutedUICommand OpenFileMenu = RibbonCommand.Create("OpenFileMenu", typeof(DesignerCommands));
        public static readonly RoutedUICommand OpenCreate = RibbonCommand.Create("OpenCreate", typeof(DesignerCommands));
        public static readonly RoutedUICommand OpenOpen = RibbonCommand.Create("OpenOpen", typeof(DesignerCommands));
        public static readonly RoutedUICommand OpenManage = RibbonCommand.Create("OpenManage", typeof(DesignerCommands));
        public static readonly RoutedUICommand ShowVideo = RibbonCommand.Create("ShowVideo", typeof(DesignerCommands));
        public static readonly RoutedUICommand ShowSupport = RibbonCommand.Create("ShowSupport", typeof(DesignerCommands));
        public static readonly RoutedUICommand ShowFeedback = RibbonCommand.Create("ShowFeedback", typeof(DesignerCommands));
        public static readonly RoutedUICommand ShowRefill = RibbonCommand.Create("ShowRefill", typeof(DesignerCommands));
        public static readonly RoutedUICommand ShowUpgrade = RibbonCommand.Create("ShowUpgrade", typeof(DesignerCommands));
        public static readonly RoutedUICommand ShowUpdate = RibbonCommand.Create("ShowUpdate", typeof(DesignerCommands));
    }

    /// <summary>Commands of the scanner: scan, insert, attach, stop, source and settings.</summary>
    public static class ScannerCommands
    {
        /// <summary>
        /// The label keys have no group prefix, so a short name such as Select or Settings would
        /// share its dictionary entry with the same name declared in any other group.
        /// </summary>
        public static readonly RoutedUICommand Scan = RibbonCommand.Create("Scan", typeof(ScannerCommands));
        public static readonly RoutedUICommand InsertBefore = RibbonCommand.Create("InsertBefore", typeof(ScannerCommands));
        public static readonly RoutedUICommand InsertAfter = RibbonCommand.Create("InsertAfter", typeof(ScannerCommands));
        public static readonly RoutedUICommand Attach = RibbonCommand.Create("Attach", typeof(ScannerCommands));
        public static readonly RoutedUICommand Stop = RibbonCommand.Create("Stop", typeof(ScannerCommands));
        public static readonly RoutedUICommand Select = RibbonCommand.Create("Select", typeof(ScannerCommands));
        public static readonly RoutedUICommand SetSource = RibbonCommand.Create("SetSource", typeof(ScannerCommands));
        public static readonly RoutedUICommand Settings = RibbonCommand.Create("Settings", typeof(ScannerCommands));
    }

    /// <summary>Commands of the data extraction: analyse a sample, add a zone to the current field.</summary>
    public static class ExtractDataCommands
    {
        /// <summary>
        /// The two extraction commands are created and labelled together the first time
        /// ExtractDataCommands is used.
        /// </summary>
        public static readonly RoutedUICommand Analyze = RibbonCommand.Create("Analyze", typeof(ExtractDataCommands));
        public static readonly RoutedUICommand AddZoneToCurrent = RibbonCommand.Create("AddZoneToCurrent", typeof(ExtractDataCommands));
    }

    /// <summary>Commands of the export destination.</summary>
    public static class ExportCommands
    {
        /// <summary>
        /// SetDestination and DestinationSettings are separate command objects with separate label
        /// keys. A CommandBinding matches its command by object reference, so the window can bind
        /// each one independently.
        /// </summary>
        public static readonly RoutedUICommand SetDestination = RibbonCommand.Create("SetDestination", typeof(ExportCommands));
        public static readonly RoutedUICommand DestinationSettings = RibbonCommand.Create("DestinationSettings", typeof(ExportCommands));
    }

    /// <summary>Commands of the managed batches.</summary>
    public static class ExecCommands
    {
        /// <summary>
        /// This group holds one command. Like the rest, it is created and labelled on first use of
        /// its type, and what it does is left to the window's bindings.
        /// </summary>
        public static readonly RoutedUICommand CheckOut = RibbonCommand.Create("CheckOut", typeof(ExecCommands));
    }
}
