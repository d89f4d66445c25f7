/*
 * Declares the object class operations. Create returns an MCode, the type the other instance calls
 * take, Count and Search share one criteria type, and Desactivate and Reactivate stand beside
 * Delete.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services
{
	/// <summary>
	/// Object classes.
	/// </summary>
	public interface IDCObjectClassService : IService
	{
		MCode Create(MDCObjectClassCreateData data_);
		IList<MDCObjectClassInfo> Search(MDCObjectClassSearchCriteria criteria_);
		MInteger Count(MDCObjectClassSearchCriteria criteria_);
		MDCObjectClassInfo Load(MCode dcobjectclass_);
		void Update(MCode tmpthisinstance, MDCObjectClassUpdateData data_);
		void Desactivate(MCode tmpthisinstance);
		void Reactivate(MCode tmpthisinstance);
		void Delete(MCode tmpthisinstance);
	}
}
