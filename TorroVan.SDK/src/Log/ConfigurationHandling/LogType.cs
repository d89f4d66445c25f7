namespace TorroVan.SDK.Log.ConfigurationHandling
{
	/// <summary>
	/// Tipos de salida del log.
	/// </summary>
	public enum LogType
	{ 
		/// <summary>
		/// No indica salida
		/// </summary>
		None, 
		
		/// <summary>
		/// Indica que se guardará en un archivo
		/// </summary>
		File
	}
}
