using WPFLocalizeExtension.Engine;
using Xunit;

namespace Resources.Tests
{
    // GartaTro.Resources ResTexts: the strings the localisation layer serves.
    public class ResTextsTests
    {
        [Fact]
        public void ServesTheTableTextAndGivesBackTheKeyWhenThereIsNone()
        {
            Assert.Equal("The selected project cannot be opened, because it is in use", LocalizeDictionary.GetString("ManagedProjectInUseError"));
            Assert.True(LocalizeDictionary.TryGetString("ManagedProjectInUseError", out _));

            // NoInputFolder is declared in ResTexts, but its file gives no text for it.
            Assert.Equal("NoInputFolder", LocalizeDictionary.GetString("NoInputFolder"));
            Assert.False(LocalizeDictionary.TryGetString("NoInputFolder", out var missing));
            Assert.Null(missing);
        }
    }
}
