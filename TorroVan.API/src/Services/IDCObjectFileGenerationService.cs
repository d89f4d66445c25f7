/*
 * Declares calls that produce files from objects and manage their PDF generation options. The
 * report calls return an MCode rather than content, while GenerateOverviewDirectly returns
 * BinaryData and its ToFile variant writes to a path given as an MString.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services
{
	/// <summary>
	/// Files generated from objects (overviews).
	/// </summary>
	public interface IDCObjectFileGenerationService : IService
	{
		MCode SubmitOverviewReport(MOverviewCreateData createData_);
		void SendMail(MDCObjectMail mail_);
		void CheckLinkValidity(MString link_);
		BinaryData GenerateOverviewDirectly(MOverviewCreateData createData_);
		void GenerateOverviewDirectlyToFile(MOverviewCreateData createData_, MString destinationFile_);
		/// <summary>
		/// Takes an MCodeList of roots, where each thesaurus report takes a single code.
		/// </summary>
		MCode GenerateHierarchicalTreeReport(MCodeList roots_);
		MCode GenerateHierarchicalThesaurusReport(MCode code_);
		MCode GenerateAlphabeticalThesaurusReport(MCode code_);
		MCode GenerateInvAlphabeticalThesaurusReport(MCode code_);
		MDatabasePdfGenerationOptions LoadConfiguration();
		void SaveConfiguration(MDatabasePdfGenerationOptions pdfGenerationConfiguration_);
	}
}
