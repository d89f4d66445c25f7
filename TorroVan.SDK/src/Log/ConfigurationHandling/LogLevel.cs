namespace TorroVan.SDK.Log.ConfigurationHandling
{
	/// <summary>
	/// Niveles de visualizacion en la impresión.
	/// </summary>
	public enum LogLevel
	{
		/// <summary>
		/// No mostrar elementos
		/// </summary>
		None,
		
		/// <summary>
		/// Mostrar todos
		/// </summary>
		All,
		
		/// <summary>
		/// Solo en modo info
		/// </summary>
		Info,

		/// <summary>
		/// Solo en modo warning
		/// </summary>
		Warning, 

		/// <summary>
		/// Solo en modo trace
		/// </summary>
		Trace, 

		/// <summary>
		/// Solo en modo error
		/// </summary>
		Error, 

		/// <summary>
		/// Solo en modo fatal
		/// </summary>
		Fatal,

		/// <summary>
		/// Solo en modo debug
		/// </summary>
		Debug
	}
}
