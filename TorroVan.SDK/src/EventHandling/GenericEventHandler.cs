using System;

namespace TorroVan.SDK.EventHandling
{
	/// <summary>
	/// Delegado que representa el método del cliente que manejara el evento.
	/// </summary>
	/// <typeparam name="T">Tipo del valor retornado en el evento genérico.</typeparam>
	/// <param name="sender">Reference to the method invoker.</param>
	/// <param name="e">Event arguments.</param>
	public delegate void GenericEventHandler<T>(object sender, EventArgs<T> e);

	/// <summary>
	/// Delegado que representa el método del cliente que manejara el evento.
	/// </summary>
	/// <typeparam name="T">The 1st value of the tuple.</typeparam>
	/// <typeparam name="U">The 2nd value of the tuple.</typeparam>
	/// <param name="sender">Reference to the method invoker.</param>
	/// <param name="e">Event arguments.</param>
	public delegate void GenericEventHandler<T, U>(object sender, EventArgs<T, U> e);
}
