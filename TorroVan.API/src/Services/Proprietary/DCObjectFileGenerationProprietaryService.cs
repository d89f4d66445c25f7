/*
 * Implements IDCObjectFileGenerationService by passing each report, mail, link check and PDF
 * options request to the DCObjectFileGeneration static method of the same name, with the stored
 * Connection appended. There are two ways to produce an overview. SubmitOverviewReport returns an
 * MCode. GenerateOverviewDirectly returns the content as BinaryData, and its ToFile variant writes
 * to a given path instead.
 */
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Services;
using TorroVan.Services.API;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
    internal class DCObjectFileGenerationProprietaryService : IDCObjectFileGenerationService
    {
        private Connection dcc;

        /// <summary>
        /// Keeps the connection without checks; every method below passes it on as the last
        /// argument.
        /// </summary>
        public DCObjectFileGenerationProprietaryService(Connection dcc)
        {
			this.dcc = dcc;
        }
		public MCode SubmitOverviewReport(MOverviewCreateData createData_)
		{
			return DCObjectFileGeneration.SubmitOverviewReport(createData_, dcc);
		}

		public void SendMail(MDCObjectMail mail_)
		{
			DCObjectFileGeneration.SendMail(mail_, dcc);
		}

		/// <summary>
		/// Returns nothing, so any rejection from DCObjectFileGeneration can reach the caller only
		/// as an exception, since none is caught here.
		/// </summary>
		public void CheckLinkValidity(MString link_)
		{
			DCObjectFileGeneration.CheckLinkValidity(link_, dcc);
		}

		public BinaryData GenerateOverviewDirectly(MOverviewCreateData createData_)
		{
			return DCObjectFileGeneration.GenerateOverviewDirectly(createData_, dcc);
		}

		public void GenerateOverviewDirectlyToFile(MOverviewCreateData createData_, MString destinationFile_)
		{
			DCObjectFileGeneration.GenerateOverviewDirectlyToFile(createData_, destinationFile_, dcc);
		}

		/// <summary>
		/// The tree report starts from a list of root codes, whereas the three thesaurus reports
		/// below each take a single code; all four return an MCode rather than content.
		/// </summary>
		public MCode GenerateHierarchicalTreeReport(MCodeList roots_)
		{
			return DCObjectFileGeneration.GenerateHierarchicalTreeReport(roots_, dcc);
		}

		public MCode GenerateHierarchicalThesaurusReport(MCode code_)
		{
			return DCObjectFileGeneration.GenerateHierarchicalThesaurusReport(code_, dcc);
		}

		public MCode GenerateAlphabeticalThesaurusReport(MCode code_)
		{
			return DCObjectFileGeneration.GenerateAlphabeticalThesaurusReport(code_, dcc);
		}

		public MCode GenerateInvAlphabeticalThesaurusReport(MCode code_)
		{
			return DCObjectFileGeneration.GenerateInvAlphabeticalThesaurusReport(code_, dcc);
		}

		/// <summary>
		/// PDF generation options live on this service rather than on the configuration service,
		/// but follow the same load and save pairing.
		/// </summary>
		public MDatabasePdfGenerationOptions LoadConfiguration()
		{
			return DCObjectFileGeneration.LoadConfiguration(dcc);
		}
		
		public void SaveConfiguration(MDatabasePdfGenerationOptions pdfGenerationConfiguration_)
		{
			DCObjectFileGeneration.SaveConfiguration(pdfGenerationConfiguration_, dcc);
		}
	}
}
