/*
 * Supplies shared routed commands for cut, copy, paste, create, edit and delete, each paired with
 * a ControlData item that carries a localized label, an image resource name, a tooltip and the
 * command. Commands and items are built on first read and kept in static fields, so every caller
 * gets the same instances. Each item getter reads its command through the matching command
 * property, which creates the command first if needed, and then attaches the keyboard gesture to
 * it. Localized text is read once, when an item is built.
 */
using System.Windows.Input;

using WPFLocalizeExtension.Engine;

namespace BelviLin
{
    public static class DxCommands
    {
        /// <summary>
        /// Lock object used by the six ControlData getters; the RoutedCommand getters do not take
        /// it.
        /// </summary>
        private static readonly object _sync = new object();

        #region Cut

        /// <summary>
        /// Null until CutCommand is first read; from then on every read returns this one instance,
        /// so bindings, gestures and handlers all refer to the same command.
        /// </summary>
        private static RoutedCommand _cutCommand = null;
        public static RoutedCommand CutCommand
        {
            get
            {
                if (_cutCommand == null)
                {
                    // The name and the owner type DxCommands identify the command for WPF routing.
                    _cutCommand = new RoutedCommand("Cut", typeof(DxCommands));
                }
                return _cutCommand;
            }
        }

        /// <summary>
        /// Cached item for the Cut button; it stays null until the Cut getter first runs.
        /// </summary>
        private static RenvaVel.ControlData _cut;
        public static RenvaVel.ControlData Cut
        {
            get
            {
                if (_cut == null)
                {
                    lock (_sync)
                    {
                        // Reading CutCommand here creates the command if needed, so the gesture
                        // added on the next line always has a command to go on. The tooltip title
                        // joins the localized name with the shortcut text, giving "Cut (Ctrl + X)"
                        // when the localized string is "Cut".
                        _cut = new RenvaVel.ControlData() { Label = LocalizeDictionary.GetString("Cut"), ImageName = "MetroCutImage", ToolTipTitle = LocalizeDictionary.GetString("Cut") + " (Ctrl + X)", ToolTipDescription = LocalizeDictionary.GetString("CutTip"), Command = CutCommand };
                        ((RoutedCommand)_cut.Command).InputGestures.Add(new KeyGesture(Key.X, ModifierKeys.Control, "Ctrl + X"));
                    }
                }
                return _cut;
            }
        }
        #endregion

        #region Copy

        private static RoutedCommand _copyCommand = null;
        public static RoutedCommand CopyCommand
        {
            get
            {
                if (_copyCommand == null)
                {
                    // Same lazy pattern as CutCommand; the Ctrl + C gesture is added by the Copy
                    // getter, not here.
                    _copyCommand = new RoutedCommand("Copy", typeof(DxCommands));
                }
                return _copyCommand;
            }
        }

        private static RenvaVel.ControlData _copy;
        public static RenvaVel.ControlData Copy
        {
            get
            {
                if (_copy == null)
                {
                    lock (_sync)
                    {
                        // Builds the Copy item and binds it to CopyCommand, then adds Ctrl + C to
                        // that command on the following line.
                        _copy = new RenvaVel.ControlData() { Label = LocalizeDictionary.GetString("Copy"), ImageName = "MetroCopyImage", ToolTipTitle = LocalizeDictionary.GetString("Copy") + " (Ctrl + C)", ToolTipDescription = LocalizeDictionary.GetString("CopyTip"), Command = CopyCommand };
                        ((RoutedCommand)_copy.Command).InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control, "Ctrl + C"));
                    }
                }
                return _copy;
            }
        }

        #endregion Copy

        #region Paste

        private static RoutedCommand _pasteCommand = null;
        public static RoutedCommand PasteCommand
        {
            get
            {
                if (_pasteCommand == null)
                {
                    _pasteCommand = new RoutedCommand("Paste", typeof(DxCommands));
                }
                return _pasteCommand;
            }
        }

        private static RenvaVel.ControlData _paste;
        public static RenvaVel.ControlData Paste
        {
            get
            {
                if (_paste == null)
                {
                    lock (_sync)
                    {
                        // Builds the Paste item; the "(Ctrl + V)" text in the tooltip is display
                        // text only, and the gesture added on the next line is what makes the key
                        // work.
                        _paste = new RenvaVel.ControlData() { Label = LocalizeDictionary.GetString("Paste"), ImageName = "MetroPaste2013Image", ToolTipTitle = LocalizeDictionary.GetString("Paste") + " (Ctrl + V)", ToolTipDescription = LocalizeDictionary.GetString("PasteTip"), Command = PasteCommand };
                        ((RoutedCommand)_paste.Command).InputGestures.Add(new KeyGesture(Key.V, ModifierKeys.Control, "Ctrl + V"));
                    }
                }
                return _paste;
            }
        }
        #endregion

        #region Add
        private static RoutedCommand _addCommand = null;
        public static RoutedCommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    // This command is named "Add", but its item shows the localized "Create"
                    // strings.
                    _addCommand = new RoutedCommand("Add", typeof(DxCommands));
                }
                return _addCommand;
            }
        }

        private static RenvaVel.ControlData _add;
        public static RenvaVel.ControlData Add
        {
            get
            {
                if (_add == null)
                {
                    lock (_sync)
                    {
                        // Key.Add is the numeric keypad plus key, so the Ctrl + + gesture added
                        // next reacts to that key.
                        _add = new RenvaVel.ControlData() { Label = LocalizeDictionary.GetString("Create"), ImageName = "MetroAddImage", ToolTipTitle = LocalizeDictionary.GetString("Create") + " (Ctrl + +)", ToolTipDescription = LocalizeDictionary.GetString("CreateTip"), Command = AddCommand };
                        ((RoutedCommand)_add.Command).InputGestures.Add(new KeyGesture(Key.Add, ModifierKeys.Control, "Ctrl + +"));
                    }
                }
                return _add;
            }
        }
        #endregion Add

        #region Edit
        private static RoutedCommand _editCommand = null;
        public static RoutedCommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    _editCommand = new RoutedCommand("Edit", typeof(DxCommands));
                }
                return _editCommand;
            }
        }

        private static RenvaVel.ControlData _edit;
        public static RenvaVel.ControlData Edit
        {
            get
            {
                if (_edit == null)
                {
                    lock (_sync)
                    {
                        // The tooltip description reuses the localized "Edit" string that also
                        // serves as the label.
                        _edit = new RenvaVel.ControlData() { Label = LocalizeDictionary.GetString("Edit"), ImageName = "MetroEditImage", ToolTipTitle = LocalizeDictionary.GetString("Edit") + " (Ctrl + E)", ToolTipDescription = LocalizeDictionary.GetString("Edit"), Command = EditCommand };
                        ((RoutedCommand)_edit.Command).InputGestures.Add(new KeyGesture(Key.E, ModifierKeys.Control, "Ctrl + E"));
                    }
                }
                return _edit;
            }
        }
        #endregion Edit

        #region Delete
        private static RoutedCommand _deleteCommand = null;
        public static RoutedCommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new RoutedCommand("Delete", typeof(DxCommands));
                    // This command gets its gesture as soon as it is created; ModifierKeys.None
                    // means the plain Delete key triggers it, and "Del;Delete" is only the display
                    // text.
                    _deleteCommand.InputGestures.Add(new KeyGesture(Key.Delete, ModifierKeys.None, "Del;Delete"));
                }
                return _deleteCommand;
            }
        }

        private static RenvaVel.ControlData _delete;
        public static RenvaVel.ControlData Delete
        {
            get
            {
                if (_delete == null)
                {
                    lock (_sync)
                    {
                        // DeleteCommand already holds the gesture from its own getter, and the
                        // next line adds another gesture with the same key and text.
                        _delete = new RenvaVel.ControlData() { Label = LocalizeDictionary.GetString("Delete"), ImageName = "MetroDeleteImage", ToolTipTitle = LocalizeDictionary.GetString("Delete") + " (Del;Delete)", ToolTipDescription = LocalizeDictionary.GetString("DeleteTip"), Command = DeleteCommand };
                        ((RoutedCommand)_delete.Command).InputGestures.Add(new KeyGesture(Key.Delete, ModifierKeys.None, "Del;Delete"));
                    }
                }
                return _delete;
            }
        }
        #endregion Delete
    }
}
