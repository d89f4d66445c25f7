using System.Collections.Generic;

namespace TorroVan.SDK.Collections
{
	/// <summary>
	/// Contrato para la implementación de colecciones de contexto.
	/// </summary>
	/// <typeparam name="TSelectMessage">Mensaje de retorno de los métodos.</typeparam>
	/// <typeparam name="TAddMessage">Mensaje de donde vendrá la información para alimentar la colección.</typeparam>
	public interface IContextCollection<TSelectMessage, TAddMessage>
	{
		/// <summary>
		/// Accede al mensaje solictado por el indice.
		/// </summary>
		/// <param name="key">Llave a seleccionar.</param>
		/// <returns>Mensaje de retorno esperado.</returns>
		TSelectMessage this[string key]{get;}
		
		/// <summary>
		/// Lista de retorno de los mensajes.
		/// </summary>
		IList<TSelectMessage> Values{get;}

		/// <summary>
		/// Número de items de la colección.
		/// </summary>
		int Count {get;}

		/// <summary>
		/// Intenta obtener el valor a partir de un key.
		/// </summary>
		/// <param name="key">Llave a seleccionar.</param>
		/// <param name="value">Mensaje de retorno esperado.</param>
		/// <returns>Mensaje de retorno esperado.</returns>
		bool TryGetValue(string key, out TSelectMessage value);

		/// <summary>
		/// Indica si existe un valor por llave.
		/// </summary>
		/// <param name="key">Llave a seleccionar.</param>
		/// <returns>Falso o verdadero si existe el item.</returns>
		bool ContainsKey(string key);
		
		/// <summary>
		/// Agrega elementos a la collection
		/// </summary>
		/// <param name="value">Valor a agregar.</param>
		/// <returns>Falso o verdadero si el item se agrego.</returns>
		bool Add(TAddMessage value);

		/// <summary>
		/// Actualiza un item a la collection
		/// </summary>
		/// <param name="value">Valor a actualizar en la collection.</param>
		/// <returns>Falso o verdadero si el item se modificó.</returns>
		bool Update(TSelectMessage value);

		/// <summary>
		/// Remueve un item a la collection
		/// </summary>
		/// <param name="key">Indica la llave a eliminar</param>
		/// <returns>Falso o verdadero si el elemento fue eliminado.</returns>
		bool Remove(string key);

		/// <summary>
		/// Elimina todos los elementos cargados en la memoria.
		/// </summary>
		void Flush();
	}
}
