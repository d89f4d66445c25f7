namespace TorroVan.SDK.EventHandling
{
	/// <summary>
	/// Delegado que representa el método que controlara cuando se cree un nuevo contexto.
	/// </summary>
	/// <param name="sender">Referencia del objeto que envía el evento.</param>
	/// <param name="e">Parámetros del evento.</param>
	public delegate void ContextCreatedEventHandler(object sender, ContextCreatedEventArgs e);
}
