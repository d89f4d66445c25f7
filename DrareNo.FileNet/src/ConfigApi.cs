using System.Runtime.InteropServices;
using DrareNo.Base;

namespace DrareNo.FileNet
{
    /// <summary>
    /// Browsing side of the FileNet connector for the host; COM-visible with no class interface.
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
