/*
 * Exposes a COM-visible FTP configuration API that hands the shared base class a Wrapper built
 * over a new FTP Config.
 */
using DrareNo.Base;

namespace DrareNo.FTP
{
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ConfigApi : ConfigBaseApi
    {
        public ConfigApi() : base(new Wrapper(new Config()))
        {
        }
    }
}
