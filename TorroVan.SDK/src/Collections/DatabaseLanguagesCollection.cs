using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TorroVan.Messages;
using TorroVan.Services;
using TorroVan.SDK.ExceptionHandling;

namespace TorroVan.SDK.Collections
{
	/// <summary>
	/// Provides database languages collection.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed.")]
	public class DatabaseLanguagesCollection : IContextCollection<MDatabaseLanguage, MDatabaseLanguage>
	{
		/// <summary>
		/// Supplies the service factory and the session whose database is queried.
		/// </summary>
		private Context _MyContext;
		/// <summary>
		/// Filled lazily on first access to Values and never refreshed, so later language changes
		/// on the server are not seen by this instance.
		/// </summary>
		private IList<MDatabaseLanguage> _Values = null;

		/// <summary>
		/// Gets the database language associated with the specified key.
		/// </summary>
		/// <value>The database language whose key is equal to key.</value>
		/// <param name="key">The database language key of the database language to get.</param>
		/// <exception cref="NotSupportedException">This collection does not provide item access</exception>
		public MDatabaseLanguage this[string key]
		{
			get
			{
				// Only enumeration through Values and Count is supported; every keyed or mutating
				// member of the interface throws NotSupportedException.
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Gets an enumerable collection that contains the database languages in the collection.
		/// </summary>
		/// <value>An enumerable collection that contains the database languages in the collection</value>
		public IList<MDatabaseLanguage> Values
		{
			get 
			{
				// The first access calls the database service, so it needs a live session.
				if ( _Values == null )
					_Values = GetLanguages();
				return _Values;
			}
		}

		/// <summary>
		/// Gets the number of database languages actually contained in the collection.
		/// </summary>
		/// <value>The number of database languages actually contained in the collection</value>
		public int Count
		{
			get { return Values.Count; }
		}

		/// <summary>
		/// ParentContext must not be null; the exception type here is NullReferenceException rather
		/// than ArgumentNullException.
		/// </summary>
		public DatabaseLanguagesCollection(Context ParentContext)
		{
			if ( ParentContext == null )
				throw new System.NullReferenceException("ParentContext");
			
			this._MyContext = ParentContext;
		}

		#region IContextCollection<MDatabaseLanguage> Members
		/// <summary>
		/// Gets the language associated with the specified key.
		/// </summary>
		/// <param name="key">The key of the language to get.</param>
		/// <param name="value">When this method returns, contains the language associated with the specified key, if the key is found; otherwise, <see langword="null"/>.</param>
		/// <returns><see langword="true"/> if the language containing the specified key is found; otherwise, <see langword="false"/>.</returns>
		/// <exception cref="NotSupportedException">This collection does not provide TryGetValue operation</exception>
		public bool TryGetValue(string key, out MDatabaseLanguage value)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Determines whether the collection contains an element with the specified key.
		/// </summary>
		/// <param name="key">The key to locate in the collection.</param>
		/// <returns><see langword="true"/> if the collection contains an element with the key; otherwise, <see langword="false"/>.</returns>
		/// <exception cref="NotSupportedException">This collection does not provide ContainsKey operation</exception>
		public bool ContainsKey(string key)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Adds a language to the collection.
		/// </summary>
		/// <param name="value">The language to add.</param>
		/// <returns><see langword="true"/> if the language is added to the collection, otherwise <see langword="false"/>.</returns>
		/// <exception cref="NotSupportedException">This collection does not provide Add operation</exception>
		public bool Add(MDatabaseLanguage value)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Updates a language of the collection.
		/// </summary>
		/// <param name="value">The language to update.</param>
		/// <returns><see langword="true"/> if the language is updated, otherwise <see langword="false"/>.</returns>
		/// <exception cref="NotSupportedException">This collection does not provide Update operation</exception>
		public bool Update(MDatabaseLanguage value)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Removes the element with the specified key from the collection.
		/// </summary>
		/// <param name="key">The key of the element to remove.</param>
		/// <returns><see langword="true"/> if the element is successfully removed; otherwise, <see langword="false"/>.</returns>
		/// <exception cref="NotSupportedException">This collection does not provide Remove operation</exception>
		public bool Remove(string key)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Clear all values contained in <see cref="DatabaseLanguagesCollection"/>.
		/// </summary>
		/// <exception cref="NotSupportedException">This collection does not provide Flush operation</exception>
		public void Flush()
		{
			throw new NotSupportedException();
		}
		#endregion

		/// <summary>
		/// Gets languages managed on current database
		/// </summary>
		/// <returns>The languages of the current database</returns>
		public IList<MDatabaseLanguage> GetLanguages()
		{
			// Search language for my current database
			TorroVan.Messages.MDatabaseInfo db = _MyContext.ServiceFactory.GetCacheService<TorroVan.Services.IDatabaseService>().Load(new MCode(_MyContext.Session.Database.Name));
			// The languages are copied into a fresh list, so changes made by the caller do not
			// reach the cached database info.
			TorroVan.Messages.MDatabaseLanguage[] langs = new MDatabaseLanguage[db.Languages.Count];
			db.Languages.CopyTo(langs, 0);
			return langs.ToList();
		}
	}
}
