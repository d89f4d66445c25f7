using System.Runtime.InteropServices;
using System.Windows.Forms;

using DrareNo.Api;
using DrareNo.Base;


namespace DrareNo.ToolBox {
    /// <summary>
    /// 
    /// Config API
    /// 
    /// This interface class acts as the proxy for the host application to configure the DrareNo.Toolbox output connector. 
    /// Objects of this class are created by the host application to access the DrareNo.Toolbox functionalities.
    ///  
    /// </summary>
    /// 
    /// <remarks>
    /// COM Interface
    /// </remarks>

    [ClassInterface(ClassInterfaceType.None)]
    public class ConfigApi : ConfigBaseApi {
        /// <summary>
        /// Each instance wraps a fresh Config of its own before passing it to the base class.
        /// </summary>
        public ConfigApi() : base(new Wrapper(new Config())) {
        }
    }
}
