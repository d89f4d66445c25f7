/*
 * Creates the shared commands when the class is first used. Each ControlData pairs an image name
 * with a RoutedUICommand whose text starts as its own name. Initialize walks All and labels
 * together by index, looks up each entry's label and tool tip description in LocalizeDictionary,
 * and adds the first key gesture to the tool tip title. Because the pairing is positional, adding,
 * removing or reordering an entry needs the same change at the same position in both arrays. The
 * plain routed commands take no part in that walk.
 */
using System.Windows.Input;

namespace RenvaVel
{
    /// <summary>
    /// The application's shared commands. Most come as ControlData (label, image, tool tip and the
    /// routed command, with its shortcut) that ribbon buttons and menu items take as DataContext;
    /// a few are plain routed commands. A window binds what each command does with a
    /// CommandBinding; Initialize reads the labels and tool tips from the string table again once
    /// the user's language is set.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Until Initialize runs, each command's text is its name and the ControlData has no label
        /// or tool tips; the order of these fields does not matter, only the order in All does.
        /// </summary>
        public static readonly ControlData Add = Create("Add", "MetroAddImage");
        /// <summary>
        /// Delete fires on the Delete key with no modifier, and its display string ends up in the
        /// tool tip title as label + " (Del)".
        /// </summary>
        public static readonly ControlData Delete = Create("Delete", "MetroDeleteImage", Key.Delete, ModifierKeys.None, "Del");
        public static readonly ControlData MoveUp = Create("MoveUp", "MetroUpImage");
        public static readonly ControlData MoveDown = Create("MoveDown", "MetroDownImage");
        public static readonly ControlData Save = Create("Save", "MetroSaveImage", Key.S, ModifierKeys.Control, "Ctrl + S");
        public static readonly ControlData Edit = Create("Edit", "MetroEditImage", Key.E, ModifierKeys.Control, "Ctrl + E");
        public static readonly ControlData Cut = Create("Cut", "MetroCutImage", Key.X, ModifierKeys.Control, "Ctrl + X");
        public static readonly ControlData Copy = Create("Copy", "MetroCopyImage", Key.C, ModifierKeys.Control, "Ctrl + C");
        public static readonly ControlData Paste = Create("Paste", "MetroPaste2013Image", Key.V, ModifierKeys.Control, "Ctrl + V");
        public static readonly ControlData Erase = Create("Erase", "MetroDeleteImage");
        public static readonly ControlData Expand = Create("Expand", "MetroExpandImage");
        public static readonly ControlData Collapse = Create("Collapse", "MetroCollapseImage");
        public static readonly ControlData ExpandAll = Create("ExpandAll", "MetroExpandAllImage");
        public static readonly ControlData CollapseAll = Create("CollapseAll", "MetroCollapseAllImage");
        public static readonly ControlData DesignerAdd = Create("DesignerAdd", "MetroAddImage");
        public static readonly ControlData ShowDesigner = Create("ShowDesigner", "DesignerImage");
        public static readonly ControlData ShowNavigator = Create("ShowNavigator", "NavigationImage");
        public static readonly ControlData ShowVerify = Create("ShowVerify", "VerifyImage");
        public static readonly ControlData ScannerSettings = Create("ScannerSettings", "MetroSettingsImage");
        public static readonly ControlData LocationSettings = Create("LocationSettings", "MetroSettingsImage");
        public static readonly ControlData LocationSaveAs = Create("LocationSaveAs", "MetroSaveAsImage");
        /// <summary>
        /// Key.Add and Key.Subtract are the numeric keypad plus and minus keys, shown to the user
        /// as "Ctrl + +" and "Ctrl + -".
        /// </summary>
        public static readonly ControlData ZoomIncrease = Create("ZoomIncrease", "ZoomInImage", Key.Add, ModifierKeys.Control, "Ctrl + +");
        public static readonly ControlData ZoomDecrease = Create("ZoomDecrease", "ZoomOutImage", Key.Subtract, ModifierKeys.Control, "Ctrl + -");
        public static readonly ControlData VerifyLeak = Create("VerifyLeak", "VerifyImage");
        public static readonly ControlData SwitchService = Create("SwitchService", "ServiceImage");
        public static readonly ControlData PreviousSample = Create("PreviousSample", "PreviousImage");
        public static readonly ControlData NextSample = Create("NextSample", "NextImage");
        public static readonly ControlData LaunchMasterData = Create("LaunchMasterData", "MasterDataImage");
        public static readonly ControlData OpenProject = Create("OpenProject", "MetroOpenImage");
        public static readonly ControlData CreateProject = Create("CreateProject", "MetroAddImage");
        public static readonly ControlData RenameProjects = Create("RenameProjects", "MetroRenameImage");
        public static readonly ControlData DeleteProjects = Create("DeleteProjects", "MetroDeleteImage");
        public static readonly ControlData ImportProjects = Create("ImportProjects", "MetroImportImage");
        public static readonly ControlData ExportProjects = Create("ExportProjects", "MetroExportImage");
        public static readonly ControlData ExportProjectsAdv = Create("ExportProjectsAdv", "MetroExportImage");
        public static readonly ControlData ChangePassword = Create("ChangePassword", "PasswordImage");
        public static readonly ControlData Exit = Create("Exit", "ExitImage");

        /// <summary>
        /// These are outside All, so Initialize never touches them and their text stays equal to
        /// their name.
        /// </summary>
        public static readonly RoutedUICommand OpenFileMenu = new RoutedUICommand("OpenFileMenu", "OpenFileMenu", typeof(Commands));
        public static readonly RoutedUICommand ChangeUser = new RoutedUICommand("ChangeUser", "ChangeUser", typeof(Commands));
        public static readonly RoutedUICommand SwitchComponentTabCommand = new RoutedUICommand("SwitchComponentTabCommand", "SwitchComponentTabCommand", typeof(Commands));
        public static readonly RoutedUICommand SelectAllPermissionsCommand = new RoutedUICommand("SelectAllPermissionsCommand", "SelectAllPermissionsCommand", typeof(Commands));
        public static readonly RoutedUICommand UnselectAllPermissionsCommand = new RoutedUICommand("UnselectAllPermissionsCommand", "UnselectAllPermissionsCommand", typeof(Commands));

        /// <summary>
        /// These are string-table keys paired by index with All, 37 of each. A key may differ from
        /// the field name: Add reads "Create", Erase reads "Delete", and DesignerAdd reads
        /// "CreateProject". Entries sharing a key, such as both "Settings" ones, also share label
        /// and description.
        /// </summary>
        private static readonly string[] labels =
        {
            "Create",
            "Delete",
            "MoveUp",
            "MoveDown",
            "Save",
            "Edit",
            "Cut",
            "Copy",
            "Paste",
            "Delete",
            "Expand",
            "Collapse",
            "ExpandAll",
            "CollapseAll",
            "CreateProject",
            "Designer",
            "Navigation",
            "Verify",
            "Settings",
            "Settings",
            "SaveAs",
            "ZoomIn",
            "ZoomOut",
            "VerifyLeak",
            "Service",
            "PreviousSample",
            "NextSample",
            "MasterData",
            "OpenProject",
            "CreateProject",
            "Rename",
            "Delete",
            "Import",
            "Export",
            "ExportAdvanced",
            "ChangePassword",
            "Exit"
        };

        /// <summary>
        /// A new array is built on every read, in the same order as labels.
        /// </summary>
        private static ControlData[] All => new[]
        {
            Add,
            Delete,
            MoveUp,
            MoveDown,
            Save,
            Edit,
            Cut,
            Copy,
            Paste,
            Erase,
            Expand,
            Collapse,
            ExpandAll,
            CollapseAll,
            DesignerAdd,
            ShowDesigner,
            ShowNavigator,
            ShowVerify,
            ScannerSettings,
            LocationSettings,
            LocationSaveAs,
            ZoomIncrease,
            ZoomDecrease,
            VerifyLeak,
            SwitchService,
            PreviousSample,
            NextSample,
            LaunchMasterData,
            OpenProject,
            CreateProject,
            RenameProjects,
            DeleteProjects,
            ImportProjects,
            ExportProjects,
            ExportProjectsAdv,
            ChangePassword,
            Exit
        };

        /// <summary>
        /// The key gesture is added only when display text is given, so key and modifiers alone
        /// bind nothing; every call above that passes a key also passes one.
        /// </summary>
        private static ControlData Create(string name, string imageName, Key key = Key.None, ModifierKeys modifiers = ModifierKeys.None, string gesture = null)
        {
            var command = new RoutedUICommand(name, name, typeof(Commands));
            if (gesture != null)
                command.InputGestures.Add(new KeyGesture(key, modifiers, gesture));
            return new ControlData { ImageName = imageName, Command = command };
        }

        /// <summary>Sets every entry's label and tool tip (with its shortcut) from the string table.</summary>
        public static void Initialize()
        {
            // All is read once so the loop indexes one array rather than rebuilding it on each
            // step.
            var all = All;
            for (var index = 0; index < all.Length; index++)
            {
                var data = all[index];
                var label = LocalizeDictionary.GetString(labels[index]);
                // The cast holds because Create builds every command as a RoutedUICommand, and
                // setting Text relabels any element that shows the command's text.
                var command = (RoutedUICommand)data.Command;
                command.Text = label;
                data.Label = label;
                // Only the first gesture counts, so Save gets label + " (Ctrl + S)" and Add,
                // having none, gets just its label.
                var gesture = command.InputGestures.Count > 0 ? command.InputGestures[0] as KeyGesture : null;
                data.ToolTipTitle = gesture == null ? label : label + " (" + gesture.DisplayString + ")";
                // The description key is the label key plus "Tip", for example "ZoomInTip" for
                // ZoomIncrease.
                data.ToolTipDescription = LocalizeDictionary.GetString(labels[index] + "Tip");
            }
        }
    }
}
