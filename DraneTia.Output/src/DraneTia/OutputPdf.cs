/*
 * Provides the PDF output plugin and its per-run Context. The context rebuilds the PDF parameters,
 * copies the metadata fields onto them, and chooses the output path. When asked, it lets the user
 * change that path in a save dialog, then hands the parameters to the shared output base when the
 * document ends. It also reports IHQC feature use when compression is active.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using IDRSNET;
using RenvaVel;
using IPSxCore;
using IdrsProcessing;

namespace DraneTia
{
	internal class OutputPdf : Plugin
	{
		private class Context : DraneTia.OutputContext
		{
			public Context(Settings settings)
				: base(settings as OutputPdfSettings)
			{
			}

			protected override void UpdateParameters(IPSxCore.Plugin plugin)
			{
				// The metadata is set after UpdateOutputParameters so that it lands on the
				// parameters object present once the rebuild has finished.
				OutputPdfSettings outputPdfSettings = (OutputPdfSettings)base.Settings;
				outputPdfSettings.UpdateOutputParameters();
				// Copies eleven metadata entries one to one from OutputMetaDatasSettings onto the
				// PDF parameters.
				outputPdfSettings.PdfOutputParameters.SetMetadata(IDRSNET.eMetadataType.Title, outputPdfSettings.OutputMetaDatasSettings.Title);
				outputPdfSettings.PdfOutputParameters.SetMetadata(IDRSNET.eMetadataType.Author, outputPdfSettings.OutputMetaDatasSettings.Author);
				outputPdfSettings.PdfOutputParameters.SetMetadata(IDRSNET.eMetadataType.Subject, outputPdfSettings.OutputMetaDatasSettings.Subject);
				outputPdfSettings.PdfOutputParameters.SetMetadata(IDRSNET.eMetadataType.Keywords, outputPdfSettings.OutputMetaDatasSettings.Keywords);
				outputPdfSettings.PdfOutputParameters.SetMetadata(IDRSNET.eMetadataType.Creator, outputPdfSettings.OutputMetaDatasSettings.Creator);
				outputPdfSettings.PdfOutputParameters.SetMetadata(IDRSNET.eMetadataType.Producer, outputPdfSettings.OutputMetaDatasSettings.Producer);
				// The Company value is written to its own field, apart from the Comment value
				// written below it.
				outputPdfSettings.PdfOutputParameters.SetMetadata(IDRSNET.eMetadataType.Company, outputPdfSettings.OutputMetaDatasSettings.Company);
				outputPdfSettings.PdfOutputParameters.SetMetadata(IDRSNET.eMetadataType.Manager, outputPdfSettings.OutputMetaDatasSettings.Manager);
				outputPdfSettings.PdfOutputParameters.SetMetadata(IDRSNET.eMetadataType.Category, outputPdfSettings.OutputMetaDatasSettings.Category);
				outputPdfSettings.PdfOutputParameters.SetMetadata(IDRSNET.eMetadataType.Comments, outputPdfSettings.OutputMetaDatasSettings.Comment);
				outputPdfSettings.PdfOutputParameters.SetMetadata(IDRSNET.eMetadataType.Description, outputPdfSettings.OutputMetaDatasSettings.Description);
			}

			protected override void BeginDocument()
			{
				OutputPdfSettings outputPdfSettings = (OutputPdfSettings)base.Settings;
				IPSxCore.Folder document = Stream.Global.Document;
				// External wins when non-empty. Otherwise the path is Output combined with the
				// document's Guid plus ".pdf".
				if (string.IsNullOrEmpty(outputPdfSettings.External))
				{
					this.outputPath = System.IO.Path.Combine(outputPdfSettings.Output, document.Guid + ".pdf");
				}
				else
				{
					this.outputPath = outputPdfSettings.External;
				}
				if (string.IsNullOrEmpty(this.outputPath))
				{
					throw new System.ArgumentNullException("OutputPath");
				}
				// The default path is split at the last backslash to seed the dialog. For example,
				// "C:\out\a.pdf" gives the folder "C:\out" and the file "a.pdf". With no
				// backslash, or one only at position 0, the whole path becomes the folder and the
				// file name stays empty.
				if (outputPdfSettings.OutputCommonSettings.PromptForSettings)
				{
					string initialDirectory = this.outputPath;
					string fileName = "";
					int lastBackslash = this.outputPath.LastIndexOf("\\");
					if (lastBackslash > 0)
					{
						initialDirectory = this.outputPath.Substring(0, lastBackslash);
						fileName = this.outputPath.Substring(lastBackslash + 1);
					}
					Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
					saveFileDialog.Title = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("SaveFileAs");
					saveFileDialog.CheckPathExists = true;
					saveFileDialog.CheckFileExists = false;
					saveFileDialog.RestoreDirectory = true;
					saveFileDialog.InitialDirectory = initialDirectory;
					saveFileDialog.FileName = fileName;
					saveFileDialog.Filter = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("AllFiles") + "|*.*";
					// ShowDialog returns a nullable bool, so cancelling (false) or having no
					// result (null) keeps the default path.
					if (saveFileDialog.ShowDialog() == true)
					{
						this.outputPath = saveFileDialog.FileName;
					}
				}
				// The name passed here is built from document.Name, while the default file path
				// uses the Guid.
				base.BeginDocument(document.Name + ".pdf");
			}

			protected override void EndDocument()
			{
				OutputPdfSettings outputPdfSettings = (OutputPdfSettings)base.Settings;
				// Hands the PDF parameters, including the metadata set in UpdateParameters, to the
				// shared end-of-document step.
				base.EndDocument("OutputPdf", outputPdfSettings.PdfOutputParameters);
			}

			protected override void ReportFeatureUsage()
			{
				OutputPdfSettings outputPdfSettings = (OutputPdfSettings)base.Settings;
				// Reports a count of 1 only when IHQC is enabled and its compression level is not
				// CompressionLevelNone.
				if (outputPdfSettings.OutputIhqcSettings.IhqcIsEnabled && outputPdfSettings.OutputIhqcSettings.CompressionLevel != IDRSNET.CIhqcParameters.eCompressionLevel.CompressionLevelNone)
				{
					Stream.Global.ReportFeatureUsage(IPSxCore.FeatureType.IHQC, false, 1);
				}
			}
		}

		/// <summary>
		/// This cast and the ones below throw InvalidCastException for a context that did not come
		/// from this plugin's Begin.
		/// </summary>
		public override void Abort(IPSxCore.IPluginContext context)
		{
			((DraneTia.OutputPdf.Context)context).Abort();
		}

		public override IPSxCore.IPluginContext Begin(IPSxCore.Settings settings)
		{
			return new DraneTia.OutputPdf.Context(settings);
		}

		public override void End(IPSxCore.IPluginContext context)
		{
			((DraneTia.OutputPdf.Context)context).End();
		}

		public override void Free(IPSxCore.IPluginContext context)
		{
			((DraneTia.OutputPdf.Context)context).Free();
		}

		/// <summary>
		/// Each call adds the current image to the open context.
		/// </summary>
		public override void Run(IPSxCore.IPluginContext context)
		{
			((DraneTia.OutputPdf.Context)context).AddImage(this);
		}

		public override bool Execute(string path)
		{
			// Runs with freshly constructed default settings rather than any configured instance.
			return new DraneTia.OutputPdf.Context(new DraneTia.OutputPdfSettings()).Execute(path);
		}

		public override IPSxCore.PluginFactory Factory
		{
			get
			{
				return DraneTia.OutputPdfFactory.Instance;
			}
		}
	}
}
