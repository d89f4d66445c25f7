using System.Windows.Controls;

namespace RenvaVel
{
    public static class UIElementPropertiesExtension
    {
        /// <summary>
        /// The panel of the main window that shows the properties editor of the selected element
        /// (a zone's properties); the window sets it, and empties and hides it when nothing is left
        /// to edit.
        /// </summary>
        public static ContentControl Host { get; set; }
    }
}
