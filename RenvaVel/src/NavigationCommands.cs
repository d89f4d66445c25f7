/*
 * Defines one shared set of routed commands, each with a localized text looked up by its name.
 * Create adds a key gesture only when a display string is passed, so the image commands,
 * PrevField, NextField and ShortcutOperations carry no shortcut.
 */
using System.Windows.Input;

namespace RenvaVel
{
    /// <summary>
    /// The commands that move through the batch: history, tree, pages, images and index fields.
    /// The main window binds what they do. PrevField and NextField are also fired from code
    /// (Execute(null) reaches the element with the keyboard focus).
    /// </summary>
    public static class NavigationCommands
    {
        public static readonly RoutedUICommand BrowseBack = Create("BrowseBack", Key.Left, ModifierKeys.Alt, "Alt + Left");
        public static readonly RoutedUICommand BrowseForward = Create("BrowseForward", Key.Right, ModifierKeys.Alt, "Alt + Right");
        public static readonly RoutedUICommand Up = Create("Up", Key.Up, ModifierKeys.Alt, "Alt + Up");
        public static readonly RoutedUICommand FirstPage = Create("FirstPage", Key.Home, ModifierKeys.Control, "Ctrl + Home");
        public static readonly RoutedUICommand PrevPage = Create("PrevPage", Key.PageUp, ModifierKeys.Control, "Ctrl + PgUp");
        public static readonly RoutedUICommand NextPage = Create("NextPage", Key.PageDown, ModifierKeys.Control, "Ctrl + PgDn");
        public static readonly RoutedUICommand LastPage = Create("LastPage", Key.End, ModifierKeys.Control, "Ctrl + End");
        public static readonly RoutedUICommand FirstImage = Create("FirstImage");
        public static readonly RoutedUICommand PrevImage = Create("PrevImage");
        public static readonly RoutedUICommand NextImage = Create("NextImage");
        public static readonly RoutedUICommand LastImage = Create("LastImage");
        /// <summary>
        /// These two are created as RoutedUICommand but exposed as ICommand, so callers see only
        /// the ICommand members.
        /// </summary>
        public static readonly ICommand PrevField = Create("PrevField");
        public static readonly ICommand NextField = Create("NextField");
        public static readonly RoutedUICommand PrevInvalidField = Create("PrevInvalidField", Key.F7, ModifierKeys.Shift, "Shift + F7");
        /// <summary>
        /// Both directions use F7: F7 alone moves forward and Shift + F7 moves back.
        /// </summary>
        public static readonly RoutedUICommand NextInvalidField = Create("NextInvalidField", Key.F7, ModifierKeys.None, "F7");
        public static readonly RoutedUICommand ShortcutOperations = Create("ShortcutOperations");

        private static RoutedUICommand Create(string name, Key key = Key.None, ModifierKeys modifiers = ModifierKeys.None, string gesture = null)
        {
            // The name is both the localization key for the text and the command's Name, and this
            // class is the owner type.
            var command = new RoutedUICommand(LocalizeDictionary.GetString(name), name, typeof(NavigationCommands));
            // The key and modifiers are ignored whenever gesture is null.
            if (gesture != null)
                command.InputGestures.Add(new KeyGesture(key, modifiers, gesture));
            return command;
        }
    }
}
