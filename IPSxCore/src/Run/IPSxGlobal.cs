using System.Globalization;

namespace IPSxCore
{
    /// <summary>
    /// Cultures of the running application: the language of its interface, and the culture values
    /// are read and written in (the project's culture once a project is open).
    /// </summary>
    public class IPSxGlobal
    {
        private static readonly IPSxGlobal _instance = new IPSxGlobal();

        public static IPSxGlobal Instance => _instance;

        public CultureInfo InterfaceCulture { get; set; } = CultureInfo.CurrentUICulture;

        public CultureInfo ParsingCulture { get; set; } = CultureInfo.CurrentCulture;

        public CultureInfo FormattingCulture { get; set; } = CultureInfo.CurrentCulture;
    }
}
