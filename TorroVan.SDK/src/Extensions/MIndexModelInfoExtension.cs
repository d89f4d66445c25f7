/*
 * Tells whether any field in any group of an index model is flagged to trigger a form definition
 * update, returning at the first flagged field.
 */
using TorroVan.Messages;

namespace TorroVan.SDK.Extensions
{
	/// <summary>
	/// Extension for the TorroVan API MIndexModelInfo message
	/// </summary>
	public static class MIndexModelInfoExtension
	{

		public static bool CanTriggerUpdate(this MIndexModelInfo modelInfo)
		{
			foreach (MIndexModelFieldGroupInfo g in modelInfo.Groups)
			{
				foreach (MIndexModelFieldInfo field in g.Fields)
				{
					if (field.TriggerUpdateFormDefinition)
					{
						return true;
					}
				}
			}

			return false;
		}

	}

}
