using System.Windows.Input;

namespace RenvaVel
{
    /// <summary>Commands on the selected zone of a page.</summary>
    public static class ZoneCommands
    {
        /// <summary>Shows the value read in the zone (bound by the zone viewer).</summary>
        public static readonly RoutedUICommand ShowValue = new RoutedUICommand(LocalizeDictionary.GetString("ShowValue"), "ShowValue", typeof(ZoneCommands),
            new InputGestureCollection { new KeyGesture(Key.F2, ModifierKeys.Shift, "Shift + F2") });

        /// <summary>Opens the wizard on the selected zone (bound by the main window).</summary>
        public static readonly RoutedUICommand ZoneWizard = new RoutedUICommand(LocalizeDictionary.GetString("ZoneWizard"), "ZoneWizard", typeof(ZoneCommands));
    }
}
