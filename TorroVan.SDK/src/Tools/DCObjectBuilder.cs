using System;
using System.IO;
using TorroVan.Messages;
using TorroVan.Services;
using TorroVan.SDK.Extensions;
using TorroVan.Types;

namespace TorroVan.SDK.Tools
{
    [Obsolete("This class is obsolete. Use TorroVan.Tools.DCObjectBuilder from API instead.")]
    /// <summary>
    /// This class provides some helper methods for the basic torroVan operations (mainly DCO Create, CreateVersion and UpdateVersion).
    /// Please note that this class is stateful and cannot be used for servicing parallel requests.
    /// </summary>
    public class DCObjectBuilder
    {
        /// <summary>
        /// Every request part is created lazily by its get method. A field left null means the
        /// caller never touched that part, and the build methods then leave it out of the request.
        /// </summary>
        MDCObjectPosition position;
        MDCObjectBaseProperties baseProperties = null;
        MBinaryContentCreateData binaryContentCreateData = null;
        MDCObjectSecurityData securityData = null;
        MIndexCard indexCard = null;
        MDCObjectRetentionData retentionData = null;
        MCode shortcutData = null;
        MCode versionBase = null;
        string versionLanguage = null;
        bool versionInProgress = false;
        /// <summary>
        /// Defaults for version requests: original version, root version type, no barcode, not in
        /// progress.
        /// </summary>
        bool versionOriginal = true;
        string versionType = MDCObjectVersionData.VERSIONTYPE_ROOT;
        bool versionGenerateBarcode = false;

        /// <summary>
        /// The constructor is private, so instances come only from getNewInstance.
        /// </summary>
        private DCObjectBuilder() { }

        /// <summary>
        /// Returns a new instance of a DCObjectBuilder.
        /// </summary>
        /// <returns></returns>
        public static DCObjectBuilder getNewInstance()
        {
            return new DCObjectBuilder();
        }

        /// <summary>
        /// Appends the DCO Type specified to the DCO to be created or updated.
        /// </summary>
        /// <param name="type">DCO Type</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addObjectType(String type)
        {
            getBaseProperties().ObjectType = buildMcode(type);
            return this;
        }

        /// <summary>
        /// Appends the label specified to the DCO to be created or updated. All valid languages are considered in the DCO.
        /// </summary>
        /// <param name="label">Label</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addLabel(String label)
        {
            // Uses the language of the current session's database, so Context.Current must have a
            // session.
            return addLabel(Context.Current.Session.Database.Language.Code, label);
        }

        /// <summary>
        /// Appends the label specified to the DCO to be created or updated.
        /// Only Language label will be added in the DCO.
        /// </summary>
        /// <param name="language">Language Code</param>
        /// <param name="label">Label</param>
        /// <returns>DCObjectBuilder</returns>		
        public DCObjectBuilder addLabel(String language, String label)
        {
            getBaseProperties().Labels.SetValueByLanguage(language, label);
            return this;
        }

        /// <summary>
        /// Appends the binary data specified to the DCO to be created or updated (or new version to create or update).
        /// Please note that this type of binary data requires the binary content name to be provided.
        /// </summary>
        /// <param name="inputStream">Input stream</param>
        /// <param name="binaryDataName">Name of Binary Data</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addBinaryData(Stream inputStream, String binaryDataName)
        {
            // Unlike the FileInfo overload, this one sets no base info. Call addBinaryInfo to
            // supply a file name and MIME type.
            BinaryData binaryData = new BinaryData();
            binaryData.SetFromStream(inputStream, true, binaryDataName);

            return addBinaryData(binaryData);
        }
        /// <summary>
        /// Appends the binary data specified to the DCO to be created or updated (or new version to create or update).
        /// Please note that this type of binary data requires the binary content name to be provided.
        /// </summary>
        /// <param name="file">FileInfo</param>		
        /// <returns>DCObjectBuilder</returns>		
        public DCObjectBuilder addBinaryData(FileInfo file)
        {
            return addBinaryData(file, false);
        }
        /// <summary>
        /// Appends the binary data specified to the DCO to be created or updated (or new version to create or update).
        /// Please note that this type of binary data requires the binary content name to be provided.
        /// </summary>
        /// <param name="file">FileInfo</param>	
        /// <param name="deleteFileOnRelease">Delete File after release.</param>	
        /// <returns>DCObjectBuilder</returns>		
        public DCObjectBuilder addBinaryData(FileInfo file, bool deleteFileOnRelease)
        {
            BinaryData binaryData = new BinaryData();
            binaryData.SetFromFile(file.FullName, deleteFileOnRelease);

            //Our server side accepts the filename as part of the binary data information for this type of binary data.
            addBinaryInfo(file.Name);
            return addBinaryData(binaryData);
        }
        /// <summary>
        /// Appends the binary data specified to the DCO to be created or updated (or new version to create or update).
        /// </summary>
        /// <param name="binaryData">Binary Data</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addBinaryData(BinaryData binaryData)
        {
            // Every overload ends here. There is one shared content object, so a later call
            // replaces the raw data, storage and check data set by an earlier one.
            MBinaryContentCheckData binaryCheck = new MBinaryContentCheckData();
            binaryCheck.Algorithm = MBinaryContentCheckData.ALGORITHM_SHA256;

            MBinaryContentCreateData binaryContentCreateData = getBinaryContentCreateData();
            binaryContentCreateData.DataAsRawBinary = binaryData;
            binaryContentCreateData.Storage = MBinaryContentCreateData.STORAGE_INTERNAL;
            binaryContentCreateData.CheckData = binaryCheck;
            return this;
        }

        /// <summary>
        /// Appends a local file path as source of the binary data specified to the DCO to be created or updated (or new version to create or update)
        /// using external storage.
        /// </summary>
        /// <param name="path">Path</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addBinaryDataExternal(String path)
        {
            // Sets only the path and storage mode. Raw data or check data set by earlier calls
            // stays on the same content object.
            MBinaryContentCreateData mbcd = getBinaryContentCreateData();
            mbcd.DataAsPath = path;
            mbcd.Storage = MBinaryContentCreateData.STORAGE_EXTERNAL;
            return this;
        }

        /// <summary>
        /// Appends a local file path as source of the binary data specified to the DCO to be created or updated (or new version to create or update)
        /// using hyperlink storage.
        /// </summary>
        /// <param name="path">Path</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addBinaryDataHyperLink(String path)
        {
            MBinaryContentCreateData mbcd = getBinaryContentCreateData();
            mbcd.DataAsPath = path;
            mbcd.Storage = MBinaryContentCreateData.STORAGE_HYPERLINK;
            return this;
        }

        /// <summary>
        /// Appends extra information related to binary data specified to the DCO to be created or updated (or new version to create or update)
        /// using the mime-type specified by the file extension of the file name.
        /// </summary>
        /// <param name="fileName">File Name</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addBinaryInfo(String fileName)
        {
            // The MIME type comes from the lower-cased extension and falls back to
            // application/octet-stream when the extension is unknown.
            return addBinaryInfo(fileName, getMimeType(fileName));
        }

        /// <summary>
        /// Appends extra information related to binary data specified to the DCO to be created or updated (or new version to create or update).
        /// </summary>
        /// <param name="fileName">Original File Name</param>
        /// <param name="contentType">Mime Type</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addBinaryInfo(String fileName, String contentType)
        {
            MBinaryContentBaseInfo mbcbi = new MBinaryContentBaseInfo();
            mbcbi.OriginalFileName = fileName;
            mbcbi.MimeType = contentType;
            // Replaces any base info set earlier, including the one set by
            // addBinaryData(FileInfo).
            getBinaryContentCreateData().BaseInfo = mbcbi;
            return this;
        }

        /// <summary>
        /// Appends the index values specified to the DCO to be created or updated (or new version to create or update).
        /// If the specified Group and Field are not existent, they will be created.
        /// For Field instances with multi-value, there is no need to specify the fieldIdx parameter in the Server version of torroVan 
        /// from 3.0 in diante. FieldIdx will be ignored no matter what value is passed as argument.
        /// </summary>
        /// <param name="groupCode">Group Code</param>
        /// <param name="groupIdx">Group Idx</param>
        /// <param name="fieldCode">Field Code</param>
        /// <param name="values">Value</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addIndexValue(String groupCode, int groupIdx, String fieldCode, params string[] values)
        {
            MIndexCard mic = getIndexCard();
            // Each value is written at the field index equal to its position. For example, values
            // "a","b" go to indices 0 and 1. An empty values array writes nothing.
            for (int fieldIdx = 0; fieldIdx < values.Length; fieldIdx++)
            {
                mic.SetValueForField(groupCode, groupIdx, fieldCode, fieldIdx, values[fieldIdx]);
            }
            return this;
        }

        /// <summary>
        /// Creates an index card if none exists, so buildCreateData sends a card even when no
        /// values were added.
        /// </summary>
        public DCObjectBuilder addIndexValue()
        {
            MIndexCard indexCard = getIndexCard();
            return this;
        }

        /// <summary>
        /// Appends the Security definition specified to the DCO to be created or updated (or new version to create or update).
        /// There are two possibilities to define Securitys.
        /// You can reference a previously defined Security in the database or you can define
        /// a custom Security only for the DCO being created or updated.
        /// </summary>
        /// <param name="aclInstance">Security Code</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addAclInstance(String aclInstance)
        {
            getSecurityData().AclInstance = buildMcode(aclInstance);
            return this;
        }

        /// <summary>
        /// Appends the Security definition specified to the DCO to be created or updated (or new version to create or update).
        /// There are two possibilities to define Securitys. You can reference a previously defined Securitys in the database with 
        /// addAclInstance() method or you can define a custom Security only for the DCO being created or updated with 
        /// through other methods of this type (addAclInstanceDataRole*).
        /// Please note that it is not allowed to reference a previously defined Security (overriding) and still define the DCO
        /// specific Security. That's why this method must be used consistently after the addAclInstance() invocation.
        /// </summary>
        /// <param name="acl">Acl code </param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addAclInstanceData(String acl)
        {
            // Creates the DCO-specific ACL data on first use. It sits in the same security data as
            // any AclInstance reference.
            resolveAclInstanceData().Acl = buildMcode(acl);
            return this;
        }

        /// <summary>
        /// Appends the Role, related to a DCO Specific Security Definition and related do a WORKGROUP.
        /// Please note this method also invokes the addAclInstanceDataRole(String, String[], String[]) with
        /// empty users completing one role instance definition.
        /// </summary>
        /// <param name="role">Role Code</param>
        /// <param name="group">Group Code</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addAclInstanceDataRoleGroup(String role, params string[] group)
        {
            return addAclInstanceDataRole(role, group, null);
        }

        /// <summary>
        /// Appends the Role, related to a DCO Specific Security Definition and related to a USER.
        /// Please note this method also invokes the addAclInstanceDataRole(String, String[], String[]) with
        /// empty groups completing one role instance definition.
        /// </summary>
        /// <param name="role">Role Code</param>
        /// <param name="user">User Code</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addAclInstanceDataRoleUser(String role, params string[] user)
        {
            return addAclInstanceDataRole(role, null, user);
        }

        /// <summary>
        /// Appends multiple definitions of Role related to a DCO Specific Security Definition and to a list of 
        /// both USERs and/or WORKGROUPs.
        /// This methods combines the contents of the group and user arrays by CROSS PRODUCT to generate the total 
        /// number of Role instance definitions included in the Security to create or set in the DCO.
        /// </summary>
        /// <param name="role">Role Code</param>
        /// <param name="group">Group Code</param>
        /// <param name="user">User Code</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addAclInstanceDataRole(String role, String[] group, String[] user)
        {
            // Roles are added one per group and then one per user, each entry holding only the
            // group or only the user. For example, groups g1,g2 and user u1 give three entries.
            // Null arrays add nothing.
            MAccessControlListInstanceData aclInstanceData = resolveAclInstanceData();
            if (group != null)
            {
                foreach (String region in group)
                {
                    aclInstanceData.Roles.Add(buildRoleInstance(role, region, null));
                }
            }
            if (user != null)
            {
                foreach (String region in user)
                {
                    aclInstanceData.Roles.Add(buildRoleInstance(role, null, region));
                }
            }
            return this;
        }

        /// <summary>
        /// Appends the Retention definition specified to the DCO to be created or updated (or new version to create or update).
        /// </summary>
        /// <param name="code">Retetion Code</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addRetentionDefinition(String code)
        {
            // This overload leaves Held as it was. The two-argument overload also sets it.
            getRetentionData().RetentionDefinition = buildMcode(code);
            return this;
        }

        /// <summary>
        /// Appends the Retention definition specified to the DCO to be created or updated (or new version to create or update).
        /// </summary>
        /// <param name="code">Retention Code</param>
        /// <param name="held">Define if Retention is 'Held' or not. True (held) or False (capitalized)</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addRetentionDefinition(String code, bool held)
        {
            getRetentionData().RetentionDefinition = buildMcode(code);
            getRetentionData().Held = held;
            return this;
        }

        /// <summary>
        /// Appends the Shortcut specified to the DCO to be created or updated.
        /// </summary>
        /// <param name="code">Shortcut Code</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addShortcutData(String code)
        {
            shortcutData = buildMcode(code);
            return this;
        }

        /// <summary>
        /// Appends the base version specified to the DCO to be created (new version) or version to be uploaded.
        /// </summary>
        /// <param name="code">Base Version Code</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addBaseVersion(String code)
        {
            // The base version becomes ParentVersion in buildVersionCreateData and the version
            // argument of UpdateVersion.
            versionBase = buildMcode(code);
            return this;
        }

        /// <summary>
        /// Appends the supported language specified to the DCO to be created (new version) or version to be uploaded.
        /// </summary>
        /// <param name="language">Version Language</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addVersionLanguage(string language)
        {
            versionLanguage = language;
            return this;
        }

        /// <summary>
        /// Sets if the new version to be issued (creteVersion) or the version to be uploaded (updateVersion).
        /// </summary>
        /// <param name="orig">Original?</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addVersionOriginal(bool orig)
        {
            versionOriginal = orig;
            return this;
        }

        /// <summary>
        /// Sets the version type of the new version to be issued (creteVersion) or the version to be uploaded (updateVersion).
        /// </summary>
        /// <param name="type"></param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addVersionType(String type)
        {
            versionType = type;
            return this;
        }

        /// <summary>
        /// Sets if the new version to be issued (creteVersion) or the version to be uploaded (updateVersion) is in progress.
        /// </summary>
        /// <param name="wip">True or False</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addVersionWorkInProgress(bool wip)
        {
            versionInProgress = wip;
            return this;
        }

        /// <summary>
        /// Appends the behavior (generate barcode or not) of the new version to be issued (creteVersion) or the version to be uploaded (updateVersion).
        /// </summary>
        /// <param name="generateBarcode">True or False (default)</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addGenerateBarcode(bool generateBarcode)
        {
            versionGenerateBarcode = generateBarcode;
            return this;
        }

        /// <summary>
        /// Appends a reference (and the position "Is Document Of") to the DCO to be created or updated.
        /// </summary>
        /// <param name="reference">Reference</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addPosition(String reference)
        {
            // By default the new DCO is placed as the last child of the reference.
            return addPosition(reference, MDCObjectPosition.POSITION_LAST_CHILD_OF);
        }

        /// <summary>
        /// Appends a reference and an agregator position to the DCO to be created or updated.
        /// </summary>
        /// <param name="reference">Reference</param>
        /// <param name="pos">Aggregator Position</param>
        /// <returns>DCObjectBuilder</returns>
        public DCObjectBuilder addPosition(String reference, string pos)
        {
            // This local reads the same object as the field, through getPosition.
            MDCObjectPosition position = getPosition();
            position.Reference = buildMcode(reference);
            position.Position = pos;
            return this;
        }

        /// <summary>
        /// Builds the MDCObjectVersionCreateData object
        /// </summary>
        /// <returns>Object Version Create Data object</returns>
        public MDCObjectVersionCreateData buildVersionCreateData()
        {
            // Can be called repeatedly. The content object is attached as is, so later changes
            // made through the builder show in every request already built.
            MDCObjectVersionCreateData versionCreateData = new MDCObjectVersionCreateData();
            versionCreateData.GenerateBarcode = versionGenerateBarcode;
            versionCreateData.WorkInProgress = versionInProgress;
            versionCreateData.Vo = versionOriginal;

            if (versionType != null)
            {
                versionCreateData.VersionType = versionType;
            }

            if (versionLanguage != null)
            {
                versionCreateData.Language = versionLanguage;
            }

            if (binaryContentCreateData != null)
            {
                versionCreateData.Data = binaryContentCreateData;
            }

            if (versionBase != null)
            {
                versionCreateData.ParentVersion = versionBase;
            }

            return versionCreateData;
        }

        /// <summary>
        /// Builds the MDCObjectVersionUpdateData object
        /// </summary>
        /// <returns>Object Version Update Data object</returns>
        public MDCObjectVersionUpdateData buildVersionUpdateData()
        {
            MDCObjectVersionUpdateData versionUpdateData = new MDCObjectVersionUpdateData();
            versionUpdateData.GenerateBarcode = versionGenerateBarcode;
            versionUpdateData.WorkInProgress = versionInProgress;
            // Update requests carry only barcode, progress and content. Original flag, type,
            // language and base version are not sent here.
            if (binaryContentCreateData != null)
            {
                versionUpdateData.Data = binaryContentCreateData;
            }

            return versionUpdateData;
        }

        /// <summary>
        /// Builds the MDCObjectCreateData object
        /// </summary>
        /// <returns>Object Create Data object</returns>
        public MDCObjectCreateData buildCreateData()
        {
            MDCObjectCreateData dcUpdateData = new MDCObjectCreateData();
            if (binaryContentCreateData != null)
            {
                // A version is sent with a create request only when content was supplied.
                dcUpdateData.BinaryContent = buildVersionCreateData();
            }
            if (securityData != null)
            {
                dcUpdateData.SecurityData = securityData;
            }
            if (retentionData != null)
            {
                dcUpdateData.RetentionData = retentionData;
            }
            if (shortcutData != null)
            {
                dcUpdateData.ShortcutData = shortcutData;
            }
            if (indexCard != null)
            {
                dcUpdateData.IndexCard = indexCard;
            }
            if (baseProperties != null)
            {
                // A DCO with properties but no label gets "-" in the session language. This writes
                // into the builder, so later builds also carry the label.
                if (baseProperties.Labels.Count == 0)
                {
                    addLabel("-");
                }
                dcUpdateData.Properties = baseProperties;
            }
            // Position is always sent, even as a new empty object when addPosition was never
            // called.
            dcUpdateData.Position = getPosition();
            return dcUpdateData;
        }

        /// <summary>
        /// Sends the previously defined DCO to be created.
        /// </summary>
        /// <param name="service">DC Object Service</param>
        /// <returns>Code of Creation</returns>	
        public MCode create(IDCObjectService service)
        {
            return service.Create(buildCreateData());
        }

        /// <summary>
        /// Sends the previously defined New Version of a DCO to be created.
        /// </summary>
        /// <param name="instanceCode">Instance Code</param>
        /// <param name="service">DC Object Service</param>
        /// <returns>Version Info of Version Created</returns>		
        public MDCObjectVersionInfo createNewVersion(string instanceCode, IDCObjectService service)
        {
            return service.CreateVersion(buildMcode(instanceCode), buildVersionCreateData());
        }

        /// <summary>
        /// Sends the version (UPLOADED VERSION) to be used in the update.
        /// </summary>
        /// <param name="instanceCode">Instance Code</param>
        /// <param name="service">DC Object Service</param>
        /// <returns>Version Info of updated version</returns>		
        public MDCObjectVersionInfo createUpdateVersion(string instanceCode, IDCObjectService service)
        {
            // versionBase may be null if addBaseVersion was not called.
            return service.UpdateVersion(buildMcode(instanceCode), versionBase, buildVersionUpdateData());
        }

        #region HelperMethods

        /// <summary>
        /// This method creates a MCode from a code.
        /// </summary>
        /// <param name="code">Code</param>
        /// <returns>MCode</returns>
        private MCode buildMcode(string code)
        {
            // A null code gives a null MCode, so optional references such as role group or user
            // stay unset.
            MCode result = null;
            if (code != null)
            {
                result = new MCode(code);
            }
            return result;
        }

        /// <summary>
        /// This method creates Role Instance object (to be added to Acl Instance).
        /// </summary>
        /// <param name="role">Role Code</param>
        /// <param name="group">Group Code</param>
        /// <param name="user">User Code</param>
        /// <returns>Role</returns>
        private MAccessControlListRoleInstance buildRoleInstance(string role, string group, string user)
        {
            // Exactly one of group or user is expected to be non-null, as addAclInstanceDataRole
            // passes them.
            return new MAccessControlListRoleInstance() { Role = buildMcode(role), Group = buildMcode(group), User = buildMcode(user) };
        }

        /// <summary>
        /// This method resolves the mime type based on a file url.
        /// </summary>
        /// <param name="fileUrl">File URL</param>
        /// <returns>Mime Type</returns>
        private static String getMimeType(String fileUrl)
        {
            string mimeType = StringExtension.GetMimeTypeFromFileExtention(Path.GetExtension(fileUrl).ToLower());

            if (mimeType == null)
            {
                mimeType = "application/octet-stream";
            }

            return mimeType;
        }


        /// <summary>
        /// Validates the acl instance object and return it.
        /// If no acl instance is defined, a new one is created.
        /// </summary>
        /// <returns>Acl Instance</returns>
        private MAccessControlListInstanceData resolveAclInstanceData()
        {
            MAccessControlListInstanceData aclInstanceData = getSecurityData().AclInstanceData;
            if (aclInstanceData == null)
            {
                aclInstanceData = new MAccessControlListInstanceData();
                getSecurityData().AclInstanceData = aclInstanceData;
            }

            return aclInstanceData;
        }

        private MDCObjectBaseProperties getBaseProperties()
        {
            if (baseProperties == null)
            {
                baseProperties = new MDCObjectBaseProperties();
            }
            return baseProperties;
        }

        private MBinaryContentCreateData getBinaryContentCreateData()
        {
            if (binaryContentCreateData == null)
            {
                binaryContentCreateData = new MBinaryContentCreateData();
            }
            return binaryContentCreateData;
        }

        private MDCObjectSecurityData getSecurityData()
        {
            if (securityData == null)
            {
                securityData = new MDCObjectSecurityData();
            }

            return securityData;
        }

        private MIndexCard getIndexCard()
        {
            if (indexCard == null)
            {
                indexCard = new MIndexCard();
            }

            return indexCard;
        }

        private MDCObjectRetentionData getRetentionData()
        {
            if (retentionData == null)
            {
                retentionData = new MDCObjectRetentionData();
            }

            return retentionData;
        }
        private MDCObjectPosition getPosition()
        {
            if (position == null)
            {
                position = new MDCObjectPosition();
            }

            return position;
        }


        #endregion
    }
}
