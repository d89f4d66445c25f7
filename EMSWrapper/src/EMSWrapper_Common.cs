using System;
using System.Configuration;
using System.Globalization;

public partial class EMSWrapper<T>
{
    // Every call hands this to its HTTPSession: https when the application settings say "useSSL" = true.
    private bool useSSL = string.Equals(ConfigurationManager.AppSettings["useSSL"], "true", StringComparison.OrdinalIgnoreCase);

    // Dates go to the server as year-month-day, whatever the local culture.
    private static string dateFormat(DateTime? date)
    {
        return date.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }
}
