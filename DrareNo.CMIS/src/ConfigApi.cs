using System.Runtime.InteropServices;
using DrareNo.Base;

namespace DrareNo.CMIS
{
    /// <summary>
    /// Browsing side of the CMIS connector for the host; COM-visible with no class interface.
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
