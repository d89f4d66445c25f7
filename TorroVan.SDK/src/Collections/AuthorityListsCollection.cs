using System;
using TorroVan.Messages;
using TorroVan.SDK.ExceptionHandling;
using TorroVan.Services;

namespace TorroVan.SDK.Collections
{
	/// <summary>
	/// Authority lists of the database, loaded through the cache service of the context.
	/// </summary>
	public class AuthorityListsCollection
	{
		private Context _MyContext;

		public AuthorityListsCollection(Context ParentContext)
		{
			if (ParentContext == null)
				throw new NullReferenceException("ParentContext");
			_MyContext = ParentContext;
		}

		public MAuthorityListInfo this[MCode Key]
		{
			get
			{
				if (Key == null || string.IsNullOrEmpty(Key.Code))
					throw new ArgumentNullException("Key");
				MAuthorityListInfo value = _MyContext.ServiceFactory.GetCacheService<IAuthorityListService>().Load(Key);
				if (value == null)
					throw new ItemNotFoundException();
				return value;
			}
		}

		/// <summary>
		/// Drops the lists loaded so far; the next reads load them again.
		/// </summary>
		public void Flush()
		{
			if (_MyContext.ServiceFactory != null)
				_MyContext.ServiceFactory.ClearCacheService<IAuthorityListService>();
		}
	}
}
