/*
 * Passes every report, overview, PDF option, mail and link-check call unchanged to an inner
 * IDCObjectFileGenerationService given at construction. The class keeps no state besides that
 * reference and caches no result. Each call therefore reaches the inner service, and its return
 * value or exception reaches the caller as-is.
 */
namespace TorroVan
{
	using TorroVan.Messages;
	using TorroVan.Types;
	using TorroVan.PropertyLogic;
	
	namespace Services.Cache
	{
		public class PresentationDCObjectFileGenerationService : IDCObjectFileGenerationService
		{
			/// <summary>
			/// This field is set once in the constructor and never null-checked, so a null here
			/// surfaces as a NullReferenceException on the first call.
			/// </summary>
			private IDCObjectFileGenerationService dcObjectFileGenerationService;

			public PresentationDCObjectFileGenerationService (IDCObjectFileGenerationService dcObjectFileGenerationService)
			{
				this.dcObjectFileGenerationService = dcObjectFileGenerationService;
			}

			public MCode SubmitOverviewReport (MOverviewCreateData tmpparamcreateData)
			{
				return dcObjectFileGenerationService.SubmitOverviewReport (tmpparamcreateData);
			}

			/// <summary>
			/// SubmitOverviewReport yields an MCode, while this variant hands back the generated
			/// content as BinaryData. GenerateOverviewDirectlyToFile, at the end, takes a
			/// destination MString instead.
			/// </summary>
			public BinaryData GenerateOverviewDirectly (MOverviewCreateData tmpparamcreateData)
			{
				return dcObjectFileGenerationService.GenerateOverviewDirectly (tmpparamcreateData);
			}

			public MCode GenerateHierarchicalTreeReport (MCodeList tmpparamroots)
			{
				return dcObjectFileGenerationService.GenerateHierarchicalTreeReport (tmpparamroots);
			}

			public MCode GenerateHierarchicalThesaurusReport (MCode tmpparamcode)
			{
				return dcObjectFileGenerationService.GenerateHierarchicalThesaurusReport (tmpparamcode);
			}

			public MCode GenerateAlphabeticalThesaurusReport (MCode tmpparamcode)
			{
				return dcObjectFileGenerationService.GenerateAlphabeticalThesaurusReport (tmpparamcode);
			}

			public MCode GenerateInvAlphabeticalThesaurusReport (MCode tmpparamcode)
			{
				return dcObjectFileGenerationService.GenerateInvAlphabeticalThesaurusReport (tmpparamcode);
			}

			public MDatabasePdfGenerationOptions LoadConfiguration ()
			{
				return dcObjectFileGenerationService.LoadConfiguration ();
			}

			public void SaveConfiguration (MDatabasePdfGenerationOptions tmpparampdfGenerationConfiguration)
			{
				dcObjectFileGenerationService.SaveConfiguration (tmpparampdfGenerationConfiguration);
			}

			public void SendMail (MDCObjectMail mail)
			{
				dcObjectFileGenerationService.SendMail (mail);
			}

			/// <summary>
			/// The method returns nothing, so any outcome of the check can reach the caller only as
			/// an exception from the inner service.
			/// </summary>
			public void CheckLinkValidity (MString link)
			{
				dcObjectFileGenerationService.CheckLinkValidity (link);
			}

			public void GenerateOverviewDirectlyToFile (MOverviewCreateData createData_, MString destinationFile_)
			{
				dcObjectFileGenerationService.GenerateOverviewDirectlyToFile (createData_, destinationFile_);
			}
		}
	}
}
