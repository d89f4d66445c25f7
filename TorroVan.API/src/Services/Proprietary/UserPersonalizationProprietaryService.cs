/*
 * Forwards user personalization key operations to static API.UserPersonalization calls, adding the
 * Connection stored at construction as the last argument. Results and exceptions pass through
 * unchanged.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static UserPersonalization calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class UserPersonalizationProprietaryService : IUserPersonalizationService
	{
		private Connection dcc;

		public UserPersonalizationProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode Create(MUserPersonalizationKeyCreateData personalizationKey_)
		{
			return API.UserPersonalization.Create(personalizationKey_, dcc);
		}

		public System.Collections.Generic.IList<MUserPersonalizationKeyInfo> Search(MUserPersonalizationKeySearchCriteria criteria_)
		{
			return API.UserPersonalization.Search(criteria_, dcc);
		}

		/// <summary>
		/// Returns MUserPersonalizationKeyInfo, the same type Update accepts as data_, so a loaded
		/// value can be changed and passed back.
		/// </summary>
		public MUserPersonalizationKeyInfo Load(MCode tmpthisinstance)
		{
			return API.UserPersonalization.Load(tmpthisinstance, dcc);
		}

		public void Update(MCode tmpthisinstance, MUserPersonalizationKeyInfo data_)
		{
			API.UserPersonalization.Update(tmpthisinstance, data_, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.UserPersonalization.Delete(tmpthisinstance, dcc);
		}
	}
}
