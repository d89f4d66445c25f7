namespace TorroVan.SDK.Log
{
	/// <summary>
	/// Contiene los tipos de mensajes soportados por el registro de eventos.
	/// </summary>
	public enum LogMessageType
	{
		/// <summary>
		/// Mensaje
		/// </summary>
		Debug, 
		
		/// <summary>
		/// Información
		/// </summary>
		Info, 
		
		/// <summary>
		/// Advertencia
		/// </summary>
		Warning, 
		
		/// <summary>
		/// Error
		/// </summary>
		Error, 
		
		/// <summary>
		/// Fatalidad
		/// </summary>
		Fatal, 
		
		/// <summary>
		/// Rastreo
		/// </summary>
		Trace 
	}
}
