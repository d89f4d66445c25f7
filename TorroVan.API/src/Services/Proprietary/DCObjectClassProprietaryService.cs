/*
 * Implements IDCObjectClassService by passing each create, search, count, load, update,
 * state-change and delete request to the DCObjectClass static method of the same name, adding the
 * Connection stored at construction as the last argument and returning results unchanged.
 */
using System;
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Services;
using TorroVan.Services.API;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
    internal class DCObjectClassProprietaryService : IDCObjectClassService
    {
        private Connection dcc;

        public DCObjectClassProprietaryService(Connection dcc)
        {
			this.dcc = dcc;
        }

		public MCode Create(MDCObjectClassCreateData data_)
		{
			return DCObjectClass.Create(data_, dcc);
		}

		public IList<MDCObjectClassInfo> Search(MDCObjectClassSearchCriteria criteria_)
		{
			return DCObjectClass.Search(criteria_, dcc);
		}

		public MInteger Count(MDCObjectClassSearchCriteria criteria_)
		{
			return DCObjectClass.Count(criteria_, dcc);
		}

		public MDCObjectClassInfo Load(MCode dcobjectclass_)
		{
			return DCObjectClass.Load(dcobjectclass_, dcc);
		}

		/// <summary>
		/// tmpthisinstance names the target object class by MCode, the same type Create returns and
		/// Load accepts.
		/// </summary>
		public void Update(MCode tmpthisinstance, MDCObjectClassUpdateData data_)
		{
			DCObjectClass.Update(tmpthisinstance, data_, dcc);
		}

		/// <summary>
		/// Desactivate, Reactivate and Delete take only the target code and return nothing, so any
		/// failure can surface here only as an exception from DCObjectClass, since none is caught.
		/// </summary>
		public void Desactivate(MCode tmpthisinstance)
		{
			DCObjectClass.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			DCObjectClass.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			DCObjectClass.Delete(tmpthisinstance, dcc);
		}
    }
}
