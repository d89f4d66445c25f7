namespace TorroVan.SDK.EventHandling
{
	/// <summary>
	/// Delegado que representa el método del cliente que manejara el evento.
	/// </summary>
	/// <param name="sender">Referencia del objeto que envía el evento.</param>
	/// <param name="e">Parámetros del evento.</param>
	public delegate void QueryEventHandler(object sender, QueryEventArgs e);
}
