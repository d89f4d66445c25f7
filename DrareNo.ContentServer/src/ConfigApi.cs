using DrareNo.Base;
using System.Runtime.InteropServices;

namespace DrareNo.ContentServer
{
	/// <summary>
	/// No class interface is generated, so COM clients reach this only through the interfaces it
	/// implements.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class ConfigApi : ConfigBaseApi
	{
		/// <summary>
		/// Constructor for the Content Server Configuration API. 
		/// </summary>
		public ConfigApi() : base(new Wrapper(new Config()))
		{
		}
	}
}
