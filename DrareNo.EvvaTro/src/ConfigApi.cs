using System.Runtime.InteropServices;
using DrareNo.Base;

namespace DrareNo.EvvaTro
{
    /// <summary>
    /// Browsing API of the EvvaTro hot folder.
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
