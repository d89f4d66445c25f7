/*
 * Exposes the EasyDocuments configuration through ConfigBaseApi by handing it a Wrapper built
 * around a new Config.
 */
using System.Runtime.InteropServices;
using DrareNo.Base;

namespace DrareNo.EasyDocuments
{
    [ClassInterface(ClassInterfaceType.None)]
    public class ConfigApi : ConfigBaseApi
    {
        public ConfigApi() : base(new Wrapper(new Config()))
        {
        }
    }
}
