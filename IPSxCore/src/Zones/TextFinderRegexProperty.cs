/*
 * Editable view-model property pairing a fixed regex type with its pattern text, which is trimmed
 * whenever it is set.
 */
using GalaSoft.MvvmLight;

namespace IPSxCore.Zones
{
  public class TextFinderRegexProperty : ViewModelBase
  {
    private string _regex;
    public string Regex { get => _regex;
      set => Set(ref _regex, value?.Trim());
    }
    public TextFinderRegexType Type { get; }

    public TextFinderRegexProperty(TextFinderRegexType type, string regex = "")
    {
      _regex = regex?.Trim();
      Type = type;
    }
  }
}
