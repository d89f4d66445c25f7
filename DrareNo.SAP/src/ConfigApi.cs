using System.Runtime.InteropServices;
using DrareNo.Base;

namespace DrareNo.SAP
{
    /// <summary>
    /// Browsing API of the SAP connector.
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
