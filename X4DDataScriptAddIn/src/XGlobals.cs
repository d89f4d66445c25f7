/*
 * Static state shared by every handler: the SPAP context and App, which BatchSuperDocHandler sets,
 * plus a version string.
 */
using IRIS.X4D.SPAP;
using Zendelor.AddIn;
using Zendelor.AddIn.DCore;

namespace Zendelor.AddIn
{
  public class XGlobals
  {
    public static string DataScriptAddInVersion;

    public static IRIS.X4D.SPAP.Context_AccPay SPAP = null;
    public static Controller App = null;
  }
}
