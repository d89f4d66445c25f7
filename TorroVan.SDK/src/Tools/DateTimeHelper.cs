namespace TorroVan.SDK.Tools
{
    /// <summary>
    /// Manages GetTorroVanOptionToUserDateFormat
    /// </summary>
    public sealed class DateTimeHelper
    {
        /// <summary>
        /// Gets torroVan  Option To User Date Format
        /// </summary>
        /// <param name="option">Option</param>
        /// <returns>User Date Format</returns>
        public static string GetTorroVanOptionToUserDateFormat(string option)
        {
            // Only "I" selects month-first. "N", null and any other value give day-first.
            switch (option)
            {
                case "I":
                    return "MM/dd/yyyy";
                case "N":
                default:
                    return "dd/MM/yyyy";
            }
        }
    }
}
