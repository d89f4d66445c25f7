/*
 * Defines an exception for scanner failures that carries a scanner name, a ScannerError code and
 * an extra integer. Its Message uses the text supplied by the caller when there is one. Otherwise
 * it returns a localized text for the not-initialized, not-connected and connection-lost codes.
 * Any other code gets a formatted line built from the static table, indexed by the code.
 */
namespace IPSxCore
{
  using System;
  using System.Text;
  using WPFLocalizeExtension.Engine;

  public class ScannerException : Exception
  {
    private readonly string message;
    private readonly string name;
    private readonly ScannerError code;
    private readonly int extended;

    /// <summary>
    /// Passes a null message, so Message always builds its text from name, code and extended.
    /// </summary>
    public ScannerException(string name, ScannerError code, int extended = 0)
      : this(null, name, code, extended)
    {
    }

    public ScannerException(string message, string name, ScannerError code, int extended = 0)
    {
      this.message = message;
      this.name = name;
      this.code = code;
      this.extended = extended;
    }

    public string Name
    {
      get { return this.name; }
    }

    public ScannerError Code
    {
      get { return this.code; }
    }

    public int Extended
    {
      get { return this.extended; }
    }

    public override string Message
    {
      get
      {
        if (!string.IsNullOrEmpty(this.message))
          return this.message;
        // A negative code, or one at or past the table length, is replaced by Unknown so the table
        // lookup below stays in range.
        var index = 0 <= (int)this.code && (int)this.code < messages.Length ? this.code : ScannerError.Unknown;
        if (index == ScannerError.NotInitialized || index == ScannerError.NotConnected)
          return LocalizeDictionary.GetString("ScannerNotConnected");
        else if (index == ScannerError.ConnectionLost)
          return LocalizeDictionary.GetString("ScannerConnectionLost");
        // For name "A", the table entry "Jam" and extended 5, this gives "Scanner A Error Jam
        // (5)".
        return string.Format("Scanner {0} Error {1} ({2})", this.name, messages[(int)index], this.extended); 
      }
    }

    public override string ToString()
    {
      // Returns only the message text, without the exception type or stack trace.
      return this.Message;
    }

    // This must match the ScannerError enum
    static string[] messages =
    {
      "",
      "UserCancel",
      "Unknown",
      "Not found",
      "Not ready",
      "Time out",
      "Feeder empty",
      "Door open",
      "Multifeed",
      "Not initialized",
      "Not configured",
      "Not Enabled",
      "Not Connected",
      "Image too long",
      "Double feed detected",
      "Jam",
      "No cartridge",
      "Environment variable error",
      "No available data source",
      "Data source Manager error",
      "Data source error",
      "File loading failure",
      "File saving failure",
      "Invalid data source",
      "Invalid parameters",
      "File parsing failure",
      "Cartridge ink",
      "Connection with scanner lost"
    };
  }
}
