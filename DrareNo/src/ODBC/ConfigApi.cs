using System.Runtime.InteropServices;
using DrareNo.Base;

namespace DrareNo.ODBC
{
    /// <summary>
    /// Browsing API of the ODBC connector: data sources, tables and their columns.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class ConfigApi : ConfigBaseApi
    {
        public ConfigApi()
            : base(new Wrapper(new Config()))
        {
        }
    }
}
