/*
 * Static calls that make files from objects: overview reports, hierarchical tree and thesaurus
 * reports, mail of objects, a link check, and the PDF generation settings. Most report calls post
 * their input and get back a code, while GenerateOverviewDirectly returns the file bytes and its
 * ToFile helper writes them to a local path.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Files generated from objects (overviews).
    /// </summary>
    public class DCObjectFileGeneration
    {
        /// <summary>
        /// Private; only static members.
        /// </summary>
        private DCObjectFileGeneration()
        {
        }

        /// <summary>
        /// Posts the overview request and returns only a code; to get the file bytes in the same
        /// call, use GenerateOverviewDirectly.
        /// </summary>
        public static MCode SubmitOverviewReport(MOverviewCreateData createData_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/dcobjectfilegeneration/submitoverviewreport", new string[0], new IMessage[0], createData_);
        }

        public static void SendMail(MDCObjectMail mail_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/dcobjectfilegeneration/sendmail", new string[0], new IMessage[0], mail_);
        }

        /// <summary>
        /// The link goes as the "link" query parameter of a GET; the reply is read as Object and
        /// discarded, so no value comes back.
        /// </summary>
        public static void CheckLinkValidity(MString link_, Connection connection_)
        {
            connection_.SendGet<Object>("/database/code({database})/dcobjectfilegeneration/checklinkvalidity", new string[0], new IMessage[0], new string[] { "link" }, new IMessage[] { link_ });
        }

        public static BinaryData GenerateOverviewDirectly(MOverviewCreateData createData_, Connection connection_)
        {
            return connection_.SendPost<BinaryData>("/database/code({database})/dcobjectfilegeneration/generateoverviewdirectly", new string[0], new IMessage[0], createData_);
        }

        /// <summary>
        /// Makes the overview with GenerateOverviewDirectly and copies the bytes to
        /// destinationFile_.Value; the using block disposes the data after the copy, even if it
        /// throws.
        /// </summary>
        public static void GenerateOverviewDirectlyToFile(MOverviewCreateData createData_, MString destinationFile_, Connection connection_)
        {
            using (BinaryData data_ = GenerateOverviewDirectly(createData_, connection_)) {
                data_.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /// <summary>
        /// The list of root codes is the POST body; the reply is a code.
        /// </summary>
        public static MCode GenerateHierarchicalTreeReport(MCodeList roots_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/dcobjectfilegeneration/generatehierarchicaltreereport", new string[0], new IMessage[0], roots_);
        }

        /// <summary>
        /// The three thesaurus reports post a null body with code_ in the {code} placeholder and
        /// return a code.
        /// </summary>
        public static MCode GenerateHierarchicalThesaurusReport(MCode code_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/dcobjectfilegeneration/code/code({code})/generatehierarchicalthesaurusreport", new string[] { "code" }, new IMessage[] { code_ }, null);
        }

        public static MCode GenerateAlphabeticalThesaurusReport(MCode code_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/dcobjectfilegeneration/code/code({code})/generatealphabeticalthesaurusreport", new string[] { "code" }, new IMessage[] { code_ }, null);
        }

        public static MCode GenerateInvAlphabeticalThesaurusReport(MCode code_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/dcobjectfilegeneration/code/code({code})/generateinvalphabeticalthesaurusreport", new string[] { "code" }, new IMessage[] { code_ }, null);
        }

        /// <summary>
        /// Load and save of the PDF generation options follow the GET-then-PUT pattern of the
        /// configuration calls.
        /// </summary>
        public static MDatabasePdfGenerationOptions LoadConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabasePdfGenerationOptions>("/database/code({database})/dcobjectfilegeneration/loadconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveConfiguration(MDatabasePdfGenerationOptions pdfGenerationConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/dcobjectfilegeneration/saveconfiguration", new string[0], new IMessage[0], pdfGenerationConfiguration_);
        }
    }
}
