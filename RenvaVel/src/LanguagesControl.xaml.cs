/*
 * Fills four language lists from the engine's available codes, sorted by their localized names,
 * and turns the selections back into integer codes. The primary list holds only real languages,
 * while the other three share one list that starts with the undefined code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace RenvaVel
{
    /// <summary>
    /// Chooses the up to four recognition languages (OCR engine codes). The first list offers the
    /// engine's languages; the others also offer "none" (the undefined language).
    /// </summary>
    public partial class LanguagesControl : UserControl
    {
        private class Entry
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// The undefined language code serves as the "none" entry and as the result whenever a list
        /// has no int value selected.
        /// </summary>
        private const int None = IdrsLanguage.Language.Extension.Undefined;

        public LanguagesControl()
        {
            InitializeComponent();
            // Entries are sorted by localized name, so the list order follows the UI language
            // rather than the codes.
            var languages = IdrsLanguage.Language.Available
                .Select(id => new Entry { Id = id, Name = LocalizeDictionary.GetString(IdrsLanguage.Language.GetName(id)) })
                .OrderBy(entry => entry.Name)
                .ToList();
            // The three optional boxes share this one list object, with the none entry placed
            // ahead of the sorted languages.
            var optional = new List<Entry> { new Entry { Id = None, Name = LocalizeDictionary.GetString("None") } };
            optional.AddRange(languages);
            cbxPrimary.ItemsSource = languages;
            cbxSecondary.ItemsSource = optional;
            cbxThird.ItemsSource = optional;
            cbxFourth.ItemsSource = optional;
        }

        /// <summary>Selects the given languages, primary first; missing ones become "none".</summary>
        public void SetLanguages(int[] languages)
        {
            var boxes = new[] { cbxPrimary, cbxSecondary, cbxThird, cbxFourth };
            // Boxes past the end of a null or short array get none; e.g. {7} selects 7 in the
            // primary box and none in the other three. Entries after the fourth are ignored.
            for (var index = 0; index < boxes.Length; index++)
                boxes[index].SelectedValue = languages != null && index < languages.Length ? languages[index] : None;
        }

        public int PrimaryLanguage => GetLanguage(cbxPrimary);

        public int SecondaryLanguage => GetLanguage(cbxSecondary);

        public int ThirdLanguage => GetLanguage(cbxThird);

        public int FourthLanguage => GetLanguage(cbxFourth);

        private static int GetLanguage(ComboBox box)
        {
            // Any selected value that is not an int, including null when nothing is selected,
            // reads as the undefined code.
            return box.SelectedValue is int ? (int)box.SelectedValue : None;
        }
    }
}
