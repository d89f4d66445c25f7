/*
 * Contract for access control lists: create, count, search and load by code, plus changes that
 * take the list's code as tmpthisinstance. LoadInstance returns MAccessControlListInstanceInfo for
 * a code, while Load returns MAccessControlListInfo.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services
{
	/// <summary>
	/// Access control lists: search, load and changes by code.
	/// </summary>
	public interface IAccessControlListService : IService
	{
		TorroVan.Messages.MCode Create(TorroVan.Messages.MAccessControlListCreateData tmpparamaccesControlList);
		TorroVan.Messages.MInteger Count(TorroVan.Messages.MAccessControlListSearchCriteria tmpparamcriteria);
		IList<TorroVan.Messages.MAccessControlListInfo> Search(TorroVan.Messages.MAccessControlListSearchCriteria criteria);
		TorroVan.Messages.MAccessControlListInfo Load(TorroVan.Messages.MCode tmpparamcode);
		TorroVan.Messages.MAccessControlListInstanceInfo LoadInstance(TorroVan.Messages.MCode tmpparamcode);
		/// <summary>
		/// Update, Desactivate, Reactivate and Delete each name the list by code and return
		/// nothing.
		/// </summary>
		void Update(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MAccessControlListData tmpparamdata);
		void Desactivate(TorroVan.Messages.MCode tmpthisinstance);
		void Reactivate(TorroVan.Messages.MCode tmpthisinstance);
		void Delete(TorroVan.Messages.MCode tmpthisinstance);
	}
}
