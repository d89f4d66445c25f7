using System.Windows;
using System.Windows.Media;
using IPSxCore.Extensions;

namespace RenvaVel
{
    public static class Theme
    {
        /// <summary>
        /// Applies the application resource dictionary named theme (merged into the application's
        /// resources once) and derives ThemeSecondaryBrush from its ThemeColor with the correction
        /// factor (negative: darker, positive: lighter).
        /// </summary>
        public static void Apply(string theme, float correctionFactor)
        {
            var application = Application.Current;
            if (application == null)
                return;
            var dictionary = application.TryFindResource(theme) as ResourceDictionary;
            if (dictionary != null && !application.Resources.MergedDictionaries.Contains(dictionary))
                application.Resources.MergedDictionaries.Add(dictionary);
            var color = application.TryFindResource("ThemeColor");
            if (color is Color)
                application.Resources["ThemeSecondaryBrush"] = new SolidColorBrush(((Color)color).GetSecondaryColor(correctionFactor));
        }
    }
}
