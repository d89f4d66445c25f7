/*
 * Static wrappers that turn each object-type operation into one HTTP request through the supplied
 * Connection and return the decoded reply. Every route starts with
 * /database/code({database})/dcobjecttype. The {database} placeholder never appears in the name
 * arrays here, so it is left to the Connection. {dcobjecttype}, {templatecode} and
 * {certificatecode} are bound by pairing each name with the value at the same index. The class
 * keeps no state of its own, and the two ToFile helpers chain a download call with a write to
 * disk.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Object types of the current database.
    /// </summary>
    public class DCObjectType
    {
        /// <summary>
        /// Private and empty so the type cannot be instantiated; every member is static and takes
        /// the Connection as its last argument.
        /// </summary>
        private DCObjectType()
        {
        }

        /// <summary>
        /// POSTs the creation data as the body with no path values to bind, and returns the MCode
        /// read from the reply.
        /// </summary>
        public static MCode Create(MDCObjectTypeCreateData data_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/dcobjecttype", new string[0], new IMessage[0], data_);
        }

        /// <summary>
        /// Sends the same route, empty path arrays and criteria query as SearchCode and SearchInfo;
        /// only the result type asked of SendGet differs, here a single MInteger.
        /// </summary>
        public static MInteger Count(MDCObjectTypeSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/dcobjecttype", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        /// <summary>
        /// Same request as Count, decoded as a list of MCode values.
        /// </summary>
        public static IList<MCode> SearchCode(MDCObjectTypeSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MCode>>("/database/code({database})/dcobjecttype", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        /// <summary>
        /// Same request again, decoded as full MDCObjectTypeInfo entries rather than codes only.
        /// </summary>
        public static IList<MDCObjectTypeInfo> SearchInfo(MDCObjectTypeSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MDCObjectTypeInfo>>("/database/code({database})/dcobjecttype", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        /// <summary>
        /// Uses its own searchcommonindexmodel sub-route with the criteria query, and returns one
        /// MCode rather than a list.
        /// </summary>
        public static MCode SearchCommonIndexModel(MDCObjectTypeSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MCode>("/database/code({database})/dcobjecttype/searchcommonindexmodel", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        /// <summary>
        /// Binds the given code to {dcobjecttype} and sends no query parameters; name and value
        /// arrays must keep the same length and order, since entry i of one pairs with entry i of
        /// the other.
        /// </summary>
        public static MDCObjectTypeInfo Load(MCode dcobjecttype_, Connection connection_)
        {
            return connection_.SendGet<MDCObjectTypeInfo>("/database/code({database})/dcobjecttype/code({dcobjecttype})", new string[] { "dcobjecttype" }, new IMessage[] { dcobjecttype_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// PUTs the update data to a route with no object code in it, and returns the
        /// MIndexModelInfo from the reply.
        /// </summary>
        public static MIndexModelInfo UpdateIndexModelBasedOnContext(MDCObjectTypeContextUpdateIndexModelData updateData_, Connection connection_)
        {
            return connection_.SendPut<MIndexModelInfo>("/database/code({database})/dcobjecttype/updateindexmodelbasedoncontext", new string[0], new IMessage[0], updateData_);
        }

        /// <summary>
        /// GET with the instance bound to {dcobjecttype}, decoded as a list of MCodeList values.
        /// </summary>
        public static IList<MCodeList> ComputeTypePaths(MCode tmpthisinstance, Connection connection_)
        {
            return connection_.SendGet<IList<MCodeList>>("/database/code({database})/dcobjecttype/code({dcobjecttype})/computetypepaths", new string[] { "dcobjecttype" }, new IMessage[] { tmpthisinstance }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// PUTs the data to the same route Load reads and Delete targets; the reply is requested as
        /// Object and discarded.
        /// </summary>
        public static void Update(MCode tmpthisinstance, MDCObjectTypeData data_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/dcobjecttype/code({dcobjecttype})", new string[] { "dcobjecttype" }, new IMessage[] { tmpthisinstance }, data_);
        }

        /// <summary>
        /// POST with a null body, so the desactivate route segment alone carries the action;
        /// Reactivate below mirrors it.
        /// </summary>
        public static void Desactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/dcobjecttype/code({dcobjecttype})/desactivate", new string[] { "dcobjecttype" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Reactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/dcobjecttype/code({dcobjecttype})/reactivate", new string[] { "dcobjecttype" }, new IMessage[] { tmpthisinstance }, null);
        }

        /// <summary>
        /// SendDelete takes no body argument; only the bound code identifies what is removed.
        /// </summary>
        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/dcobjecttype/code({dcobjecttype})", new string[] { "dcobjecttype" }, new IMessage[] { tmpthisinstance });
        }

        /// <summary>
        /// POSTs the template data under the instance and returns its base info.
        /// </summary>
        public static MDCObjectTypeBCTemplateBaseInfo AddBinaryContentTemplate(MCode tmpthisinstance, MDCObjectTypeBCTemplateCreateData template_, Connection connection_)
        {
            return connection_.SendPost<MDCObjectTypeBCTemplateBaseInfo>("/database/code({database})/dcobjecttype/code({dcobjecttype})/addbinarycontenttemplate", new string[] { "dcobjecttype" }, new IMessage[] { tmpthisinstance }, template_);
        }

        /// <summary>
        /// Binds two path values, the type to {dcobjecttype} and the template to {templatecode}, in
        /// that order in both arrays; the returned BinaryData is disposable, so a direct caller
        /// owns its disposal.
        /// </summary>
        public static BinaryData DownloadBinaryContentTemplate(MCode tmpthisinstance, MCode templateCode_, Connection connection_)
        {
            return connection_.SendGet<BinaryData>("/database/code({database})/dcobjecttype/code({dcobjecttype})/templatecode/code({templatecode})/downloadbinarycontenttemplate", new string[] { "dcobjecttype", "templatecode" }, new IMessage[] { tmpthisinstance, templateCode_ }, new string[0], new IMessage[0]);
        }

        public static void DownloadBinaryContentTemplateToFile(MCode tmpthisinstance, MCode templateCode_, MString destinationFile_, Connection connection_)
        {
            // The using block disposes the downloaded data once copied, even if
            // CopyToUnmanagedFile throws; if the download throws, nothing is written.
            using (BinaryData data_ = DownloadBinaryContentTemplate(tmpthisinstance, templateCode_, connection_)) {
                data_.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        public static void RemoveBinaryContentTemplate(MCode tmpthisinstance, MCode templateCode_, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/dcobjecttype/code({dcobjecttype})/templatecode/code({templatecode})/removebinarycontenttemplate", new string[] { "dcobjecttype", "templatecode" }, new IMessage[] { tmpthisinstance, templateCode_ });
        }

        /// <summary>
        /// Same pattern as AddBinaryContentTemplate, under the addsigningcertificate segment.
        /// </summary>
        public static MDCObjectTypeSigningCertificateBaseInfo AddSigningCertificate(MCode tmpthisinstance, MDCObjectTypeSigningCertificateCreateData certificate_, Connection connection_)
        {
            return connection_.SendPost<MDCObjectTypeSigningCertificateBaseInfo>("/database/code({database})/dcobjecttype/code({dcobjecttype})/addsigningcertificate", new string[] { "dcobjecttype" }, new IMessage[] { tmpthisinstance }, certificate_);
        }

        public static BinaryData DownloadSigningCertificate(MCode tmpthisinstance, MCode certificateCode_, Connection connection_)
        {
            return connection_.SendGet<BinaryData>("/database/code({database})/dcobjecttype/code({dcobjecttype})/certificatecode/code({certificatecode})/downloadsigningcertificate", new string[] { "dcobjecttype", "certificatecode" }, new IMessage[] { tmpthisinstance, certificateCode_ }, new string[0], new IMessage[0]);
        }

        public static void DownloadSigningCertificateToFile(MCode tmpthisinstance, MCode certificateCode_, MString destinationFile_, Connection connection_)
        {
            // Same download-then-copy sequence as the template helper, with the data disposed on
            // leaving the block.
            using (BinaryData data_ = DownloadSigningCertificate(tmpthisinstance, certificateCode_, connection_)) {
                data_.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /// <summary>
        /// Removes the certificate bound to {certificatecode} from the type bound to
        /// {dcobjecttype}.
        /// </summary>
        public static void RemoveSigningCertificate(MCode tmpthisinstance, MCode certificateCode_, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/dcobjecttype/code({dcobjecttype})/certificatecode/code({certificatecode})/removesigningcertificate", new string[] { "dcobjecttype", "certificatecode" }, new IMessage[] { tmpthisinstance, certificateCode_ });
        }
    }
}
