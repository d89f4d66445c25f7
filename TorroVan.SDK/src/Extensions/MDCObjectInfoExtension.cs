/*
 * Answers two questions about a stored object: whether its content can be downloaded and what text
 * a given field shows. The download check uses the type's version options and the storage of the
 * last version. GetFieldValue first joins all matching index card values with ';'. Reserved field
 * codes then replace that result with object dates, user labels loaded through the user service,
 * the type label, or the ancestor path from the cache. Any other field not found on the card is
 * looked up in the cache as a derived value.
 */
using System;
using TorroVan.Messages;
using TorroVan.SDK.Collections;
using TorroVan.SDK.Tools;
using TorroVan.Services;
using TorroVan.Services.Cache;
using TorroVan.Tools;

namespace TorroVan.SDK.Extensions
{
	public static class MDCObjectInfoExtension
	{
		/// <summary>
		/// Has a content that can be downloaded
		/// </summary>
		/// <param name="info"></param>
		/// <param name="type"></param>
		/// <returns>true if the content can be downloaded, false otherwise</returns>
		public static bool HasADownloadableContent(this MDCObjectInfo info, MDCObjectTypeInfo type)
		{
			// Types that simulate documents from single-page files count as downloadable before
			// the version options are read, even when those options are null.
			if (type.SimulateDocumentWithSinglePageFiles) return true;
			if (type.VersionOptions == null) return false;
			if (type.VersionOptions.AllowsHyperlink)
			{
				// An hyperlink cannot be downloaded
				if (info.GetLastVersionInfo().BinaryInfo.StorageInfo.Storage == MBinaryContentStorageInfo.STORAGE_HYPERLINK)
				{
					// A last version stored as a hyperlink is not downloadable, even if internal
					// or external storage is also allowed.
					return false;
				}
			}

			return type.VersionOptions.AllowsInternalStorage || type.VersionOptions.AllowsExternalStorage;
		}

		/// <summary>
		/// Get The field value of a DCObject for a given language
		/// </summary>
		/// <param name="info"></param>
		/// <param name="fieldCode"></param>
		/// <param name="language"></param>
		/// <param name="indexModels"></param>
		/// <param name="indexModelService"></param>
		/// <param name="userService"></param>
		/// <param name="typeService"></param>
		/// <param name="cache"></param>
		/// <returns></returns>
		public static string GetFieldValue(this MDCObjectInfo info, MCode fieldCode, string language, IndexModelsCollection indexModels, PresentationIndexModelService indexModelService, IUserService userService, IDCObjectTypeService typeService, DCObjectFieldValueCache cache)
		{
			// The result stays empty when no card field matches and no reserved or cached branch
			// below sets it.
			string result = string.Empty;

			MIndexCard card = info.IndexCard;
			bool isIndexCardField = false; 

			if (card != null)
			{
				foreach (MIndexGroup group in card.Groups)
				{
					foreach (MIndexField field in group.Fields)
					{
						if (field.Code.Code == fieldCode.Code)
						{
							// A matching field with no definition adds no value, but it still
							// marks the field as found, so the cache lookup at the end is skipped.
							MIndexModelFieldInfo modelFieldInfo = indexModelService.GetFieldDefinition(field.Code);
							if (modelFieldInfo != null)
							{
								// Each occurrence adds its value plus a separator: the values "A"
								// and "B" build "A;B;", which becomes "A;B" once the trailing ';'
								// is cut below.
								result += indexModels.GetFieldValue(modelFieldInfo, field) + ";";
							}

							isIndexCardField = true;
						}
					}
				}

				int lastIndexOf;
				// The last ';' is always the separator appended after the final value, so only
				// that one is removed.
				if ((lastIndexOf = result.LastIndexOf(';')) >= 0)
				{
					result = result.Remove(lastIndexOf);
				}
			}

			// Reserved codes are checked after the card loop and overwrite whatever the card
			// produced.
			if (fieldCode.Code == ReservedObjects.RESERVED_OBJECT_FIELD_ID.Code)
			{
				result = info.Code.Code;
			}
			else if (fieldCode.Code == ReservedObjects.RESERVED_OBJECT_FIELD_CREATION_DATE.Code)
			{
				result = info.CreateDate.ToShortDateString();
			}
			else if (fieldCode.Code == ReservedObjects.RESERVED_OBJECT_FIELD_DELETION_DATE.Code)
			{
				// A missing deletion date gives an empty string instead of a date.
				result = info.DeletionDate != null ? (info.DeletionDate.Value).ToShortDateString() : string.Empty;
			}
			else if (fieldCode.Code == ReservedObjects.RESERVED_OBJECT_FIELD_LAST_UPDATE_DATE.Code)
			{
				result = info.LastUpdateDate.ToShortDateString();
			}
			else if (fieldCode.Code == ReservedObjects.RESERVED_OBJECT_FIELD_RESERVATION_DATE.Code)
			{
				result = info.ReservationDate != null ? (info.ReservationDate.Value).ToShortDateString() : string.Empty;
			}
			else if (fieldCode.Code == ReservedObjects.RESERVED_OBJECT_FIELD_CREATION_USER.Code)
			{
				if (info.CreationUser != null)
				{
					MUserInfo user = userService.Load(info.CreationUser);
					// Uses the user's label in the requested language, falls back to the user's
					// code, and gives an empty string when the user has no labels.
					result = user.Data.Labels.GetValueByLanguageOrDefault(language, user.Code);
				}
			}
			else if (fieldCode.Code == ReservedObjects.RESERVED_OBJECT_FIELD_DELETION_USER.Code)
			{
				if (info.DeletionUser != null)
				{
					MUserInfo user = userService.Load(info.DeletionUser);
					result = user.Data.Labels.GetValueByLanguageOrDefault(language, user.Code);
				}
			}
			else if (fieldCode.Code == ReservedObjects.RESERVED_OBJECT_FIELD_LAST_UPDATE_USER.Code)
			{
				if (info.LastUpdateUser != null)
				{
					MUserInfo user = userService.Load(info.LastUpdateUser);
					result = user.Data.Labels.GetValueByLanguageOrDefault(language, user.Code);
				}
			}
			else if (fieldCode.Code == ReservedObjects.RESERVED_OBJECT_FIELD_RESERVATION_USER.Code)
			{
				if (info.ReservationUser != null)
				{
					MUserInfo user = userService.Load(info.ReservationUser);
					result = user.Data.Labels.GetValueByLanguageOrDefault(language, user.Code);
				}
			}
			else if (fieldCode.Code == ReservedObjects.RESERVED_OBJECT_FIELD_TYPE.Code)
			{
				MDCObjectTypeInfo typeInfo = typeService.Load(info.Properties.ObjectType);
				// The fallback for a type without a label in this language is the object's code,
				// not the type's code.
				result = typeInfo.Labels.GetValueByLanguageOrDefault(language, info.Code);
			}
			else if (fieldCode.Code == ReservedObjects.RESERVED_OBJECT_FIELD_DESCRIPTION.Code)
			{
				result = info.Properties.Labels.GetValueByLanguageOrDefault(language, info.Code);
			}
			else if (fieldCode.Code == ReservedObjects.RESERVED_OBJECT_FIELD_DECORATION.Code)
			{
				// Decoration always yields empty text, whatever the card held.
				result = string.Empty;
			}
			else if (fieldCode.Code == ReservedObjects.RESERVED_OBJECT_FIELD_ANCESTORS.Code)
			{
				result = cache.GetPathforField(info, language);
			}
			else if (!isIndexCardField)
			{
				// Let's look in the cache provider as a Derivative field
				result = cache.GetFieldValue(info, fieldCode);
			}

			// Reserved branches that find no user leave the card result untouched.
			return result;
		}
	}
}
