using System.Windows.Input;

namespace RenvaVel
{
    /// <summary>
    /// The commands of the image viewer: which of the page's images to show (colour, grayscale,
    /// black and white) or check, the page buttons and the zoom modes. The window binds what they
    /// do; MoveLeft and MoveRight are also fired from code (typed ICommand, so Execute(null) works).
    /// </summary>
    public static class ViewerCommands
    {
        public static readonly RoutedUICommand ShowColor = Create("ShowColor");
        public static readonly RoutedUICommand ShowGrayscale = Create("ShowGrayscale");
        public static readonly RoutedUICommand ShowBlackAndWhite = Create("ShowBlackAndWhite");
        public static readonly RoutedUICommand CheckColor = Create("CheckColor");
        public static readonly RoutedUICommand CheckGrayscale = Create("CheckGrayscale");
        public static readonly RoutedUICommand CheckBlackAndWhite = Create("CheckBlackAndWhite");
        public static readonly ICommand MoveLeft = Create("MoveLeft", Key.Left, ModifierKeys.Control, "Ctrl + Left");
        public static readonly ICommand MoveRight = Create("MoveRight", Key.Right, ModifierKeys.Control, "Ctrl + Right");
        public static readonly RoutedUICommand ZoomActualSize = Create("ZoomActualSize", Key.D0, ModifierKeys.Control, "Ctrl + 0");
        public static readonly RoutedUICommand ZoomFitPage = Create("ZoomFitPage");
        public static readonly RoutedUICommand ZoomFitWidth = Create("ZoomFitWidth");
        public static readonly RoutedUICommand ZoomFitHeight = Create("ZoomFitHeight");

        private static RoutedUICommand Create(string name, Key key = Key.None, ModifierKeys modifiers = ModifierKeys.None, string gesture = null)
        {
            var command = new RoutedUICommand(LocalizeDictionary.GetString(name), name, typeof(ViewerCommands));
            if (gesture != null)
                command.InputGestures.Add(new KeyGesture(key, modifiers, gesture));
            return command;
        }
    }
}
