/*
 * Exposes the configuration to COM clients through a Wrapper built on a fresh Config.
 */
using System.Runtime.InteropServices;
using DrareNo.Base;

namespace DrareNo.ActaNova
{
    [ClassInterface(ClassInterfaceType.None)]
    public class ConfigApi : ConfigBaseApi
    {
        public ConfigApi()
            : base(new Wrapper(new Config()))
        {
        }
    }
}
