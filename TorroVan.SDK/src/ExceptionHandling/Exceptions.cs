/*
 * Declares the exceptions the SDK throws when a lookup finds nothing or an add meets a key already
 * present. Each type only fixes its message, except the one for duplicates, which takes its
 * message from the caller.
 */
using System;

namespace TorroVan.SDK.ExceptionHandling
{
	/// <summary>
	/// No item of the collection has the key.
	/// </summary>
	public class ItemNotFoundException : Exception
	{
		/// <summary>
		/// Thrown by the AuthorityListsCollection indexer when the cache service loads null for a
		/// key.
		/// </summary>
		public ItemNotFoundException() : base("Item not found") { }
	}

	public class ItemAlreadyExistsInCollectionException : Exception
	{
		/// <summary>
		/// The caller supplies the whole message, so it can name the duplicate key.
		/// </summary>
		public ItemAlreadyExistsInCollectionException(string message) : base(message) { }
	}

	public class ContextNotFoundException : Exception
	{
		public ContextNotFoundException() : base("Context not found") { }
	}

	public class ConnectionInfoNotFoundException : Exception
	{
		public ConnectionInfoNotFoundException() : base("Connection information not found") { }
	}

	public class IndexModelNotFoundException : Exception
	{
		public IndexModelNotFoundException() : base("Index model not found") { }
	}

	public class ObjectNotFoundException : Exception
	{
		public ObjectNotFoundException() : base("Object not found") { }
	}
}
