namespace TorroVan.SDK.EventHandling
{
	/// <summary>
	/// Delegado que representa el método del cliente que manejara el error de contexto.
	/// </summary>
	/// <param name="sender">Referencia del objeto que envía el evento.</param>
	/// <param name="e">Parámetros del evento.</param>
	public delegate void ContextErrorEventHandler(object sender, ContextErrorEventArgs e);
}
