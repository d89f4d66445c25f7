/*
 * Adds an RTF output stage to the plugin host. The factory records itself in a static Instance and
 * hands out the plugin, its settings and a settings control. The settings object takes layout,
 * language, image, common and word-processing options from command options or XML, and
 * UpdateOutputParameters combines them into one CRtfOutputParameters. The plugin then creates a
 * Context for each run, which picks the output path when a document begins and passes those
 * parameters to the shared output base when it ends. Because the settings constructor reads
 * Instance, a factory must exist before any OutputRtfSettings is built.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using IDRSNET;
using IdrsProcessing;
using IdrsLanguage;
using RenvaVel;
using IPSxCore;

namespace DraneTia
{
	public class OutputRtfFactory : PluginFactory
	{
		/// <summary>
		/// Set by the constructor, so the most recently built factory wins. It is null until a
		/// factory exists, and the settings constructor passes it to its base.
		/// </summary>
		internal static PluginFactory Instance
		{
			get;
			private set;
		}

		public OutputRtfFactory()
		{
			DraneTia.OutputRtfFactory.Instance = this;
			this.Description = new IPSxCore.PluginDescription("Output", "OutputRtf", "Output rtf", "Output document in .rtf file format", 1, 0);
		}

		public override Plugin CreateInstance(IService service)
		{
			return new DraneTia.OutputRtf();
		}

		public override Settings CreateSettings()
		{
			return new DraneTia.OutputRtfSettings();
		}

		public override Control CreateUserInterface(Settings settings, object parameter)
		{
			// The "as" cast gives the control null when the settings are of another type.
			return new OutputRtfControl(settings as OutputRtfSettings);
		}
	}

	public class OutputRtfSettings : DraneTia.OutputSettings
	{
		/// <summary>
		/// Target folder for the generated file. It is set only by SetOption("output") or by Clone.
		/// </summary>
		public string Output
		{
			get;
			private set;
		}

		public OutputImageSettings OutputImageSettings
		{
			get;
			set;
		}

		public OutputCommonSettings OutputCommonSettings
		{
			get;
			set;
		}

		public OutputWordProcSettings OutputWordProcSettings
		{
			get;
			set;
		}

		private CRtfOutputParameters rtfOutputParameters;

		/// <summary>
		/// Created lazily from the current Layout on first read. Later Layout changes do not
		/// rebuild it; only UpdateOutputParameters or the setter replace it.
		/// </summary>
		public CRtfOutputParameters RtfOutputParameters
		{
			get
			{
				return this.rtfOutputParameters ?? (this.rtfOutputParameters = new CRtfOutputParameters(this.Layout));
			}
			set
			{
				this.rtfOutputParameters = value;
			}
		}

		private eLayoutType layout;

		/// <summary>
		/// Raises the change notification only when the value actually differs.
		/// </summary>
		public eLayoutType Layout
		{
			get
			{
				return this.layout;
			}
			set
			{
				if (this.layout == value)
				{
					return;
				}
				this.layout = value;
				base.OnPropertyChanged("Layout");
			}
		}

		/// <summary>
		/// Languages start from the global IdrsLanguage defaults. The common settings get the
		/// word-processing settings object itself, so both share one instance.
		/// </summary>
		internal OutputRtfSettings() : base(DraneTia.OutputRtfFactory.Instance)
		{
			this.Layout = eLayoutType.CreateBodyText;
			this.PrimaryLanguage = IdrsLanguage.Language.PrimaryLanguage;
			this.SecondaryLanguage = IdrsLanguage.Language.SecondaryLanguage;
			this.ThirdLanguage = IdrsLanguage.Language.ThirdLanguage;
			this.FourthLanguage = IdrsLanguage.Language.FourthLanguage;
			this.OutputWordProcSettings = new OutputWordProcSettings();
			this.OutputImageSettings = new OutputImageSettings();
			this.OutputCommonSettings = new OutputCommonSettings(CommonSettingsUse.IncludeGraphics | CommonSettingsUse.RetainColorMode | CommonSettingsUse.JpegQualityFactor | CommonSettingsUse.MergeLinesIntoParagraphs | CommonSettingsUse.AddImageAsPageBackground, this.OutputWordProcSettings, false);
			this.IconString = "rtf";
		}

		/// <summary>
		/// The sub-settings are deep-copied through their own Clone. RtfOutputParameters is
		/// assigned by reference, and reading it here creates it if needed, so both copies hold the
		/// same parameters object until one of them runs UpdateOutputParameters.
		/// </summary>
		public override object Clone()
		{
			OutputRtfSettings settings = new OutputRtfSettings();
			settings.OutputWordProcSettings = (OutputWordProcSettings)this.OutputWordProcSettings.Clone();
			settings.OutputCommonSettings = (OutputCommonSettings)this.OutputCommonSettings.Clone();
			settings.OutputImageSettings = (OutputImageSettings)this.OutputImageSettings.Clone();
			settings.RtfOutputParameters = this.RtfOutputParameters;
			settings.Layout = this.Layout;
			settings.Output = this.Output;
			settings.CopyBase(this);
			return settings;
		}

		/// <summary>
		/// Option names are matched lower-cased. A null or empty name or value returns false with
		/// no change. Only "output" returns true; the other known names apply their value but
		/// return false, and unknown names go to the base.
		/// </summary>
		public override bool SetOption(string name, string value)
		{
			bool result = false;
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}
			switch (name.ToLower())
			{
			case "output":
				this.Output = value;
				result = true;
				break;
			case "external":
				// When External is non-empty, BeginDocument uses it as the full output path
				// instead of folder plus Guid.
				base.External = value;
				result = false;
				break;
			case "promptforsettings":
			{
				bool promptForSettings;
				// bool.TryParse accepts "true" or "false" in any case. Any other text leaves the
				// flag unchanged.
				if (this.OutputCommonSettings != null && !string.IsNullOrEmpty(value) && bool.TryParse(value, out promptForSettings))
				{
					this.OutputCommonSettings.PromptForSettings = promptForSettings;
				}
				break;
			}
			case "includegraphics":
				if (this.OutputCommonSettings != null)
				{
					this.OutputCommonSettings.SetAttribute("includeGraphics", value);
				}
				break;
			case "layout":
			{
				// Layout is assigned only when parsing succeeds, so unrecognised text keeps the
				// current layout.
				eLayoutType layout = eLayoutType.CreateBodyText;
				if (LayoutTypeEx.Parse(value, ref layout))
				{
					this.Layout = layout;
				}
				break;
			}
			case "jpegqualityfactor":
				if (this.OutputCommonSettings != null)
				{
					this.OutputCommonSettings.SetAttribute("jpegQualityFactor", value);
				}
				break;
			default:
				return base.SetOption(name, value);
			}
			return result;
		}

		/// <summary>
		/// Reads attributes of the current element. "language" is applied before "primaryLanguage",
		/// so with language="9" and primaryLanguage="12" the result is 12. A missing or non-integer
		/// attribute keeps the current value.
		/// </summary>
		public override void Read(XmlReader xml)
		{
			string attribute = xml.GetAttribute("layout");
			eLayoutType layout = eLayoutType.CreateBodyText;
			if (LayoutTypeEx.Parse(attribute, ref layout))
			{
				this.Layout = layout;
			}
			attribute = xml.GetAttribute("language");
			int primaryLanguage;
			if (!string.IsNullOrEmpty(attribute) && int.TryParse(attribute, out primaryLanguage))
			{
				this.PrimaryLanguage = primaryLanguage;
			}
			attribute = xml.GetAttribute("primaryLanguage");
			if (!string.IsNullOrEmpty(attribute) && int.TryParse(attribute, out primaryLanguage))
			{
				this.PrimaryLanguage = primaryLanguage;
			}
			attribute = xml.GetAttribute("secondaryLanguage");
			if (!string.IsNullOrEmpty(attribute) && int.TryParse(attribute, out primaryLanguage))
			{
				this.SecondaryLanguage = primaryLanguage;
			}
			attribute = xml.GetAttribute("thirdLanguage");
			if (!string.IsNullOrEmpty(attribute) && int.TryParse(attribute, out primaryLanguage))
			{
				this.ThirdLanguage = primaryLanguage;
			}
			attribute = xml.GetAttribute("fourthLanguage");
			if (!string.IsNullOrEmpty(attribute) && int.TryParse(attribute, out primaryLanguage))
			{
				this.FourthLanguage = primaryLanguage;
			}
			this.OutputCommonSettings.Read(xml);
			this.OutputWordProcSettings.Read(xml);
			this.OutputImageSettings.Read(xml);
			// Must follow the three sub-settings reads, because UpdateOutputParameters takes its
			// values from them. IsModified is cleared afterwards so that freshly loaded settings
			// count as unchanged.
			this.UpdateOutputParameters();
			base.IsModified = false;
		}

		/// <summary>
		/// Returns the field without creating it, so it is null until UpdateOutputParameters or the
		/// RtfOutputParameters getter has run.
		/// </summary>
		public override CDocumentOutputParameters GetOutputParameters()
		{
			return this.rtfOutputParameters;
		}

		public void UpdateOutputParameters()
		{
			this.rtfOutputParameters = new CRtfOutputParameters(this.Layout);
			// The page background is used only with RetainWordAndParagraphFmt. For example, that
			// layout with AddImageAsPageBackground and IncludeGraphics both true gives
			// IncludeGraphics false and background true. With RecreateSrcDoc, the background is
			// always false.
			bool addImageAsPageBackground = this.Layout == eLayoutType.RetainWordAndParagraphFmt && this.OutputCommonSettings.AddImageAsPageBackground;
			this.rtfOutputParameters.IncludeGraphics = (this.OutputCommonSettings.IncludeGraphics && !addImageAsPageBackground);
			this.rtfOutputParameters.ImageResolution = this.OutputImageSettings.Resolution;
			// The image type Id is cast straight to ColorMode, so both numberings must line up.
			this.rtfOutputParameters.OutputImageColorMode = (ColorMode)this.OutputImageSettings.OutputImageType.Id;
			this.rtfOutputParameters.MergeLinesIntoParagraph = this.OutputCommonSettings.MergeLinesIntoParagraphs;
			this.rtfOutputParameters.JpegQualityFactor = this.OutputCommonSettings.JpegQualityFactor;
			// For CreateBodyText or a page background, RetainColorMode keeps whatever
			// CRtfOutputParameters sets by default.
			if (this.Layout != eLayoutType.CreateBodyText && !addImageAsPageBackground)
			{
				this.rtfOutputParameters.RetainColorMode = this.OutputCommonSettings.RetainColorMode;
			}
			this.rtfOutputParameters.AddImageAsPageBackground = addImageAsPageBackground;
			this.rtfOutputParameters.ColumnMode = this.OutputWordProcSettings.ColumnMode;
			this.rtfOutputParameters.SetPreferredDocumentSizes(this.OutputWordProcSettings.GetIdrsDocumentSizes());
		}

		/// <summary>
		/// Writes "primaryLanguage" rather than "language"; Read accepts both. Output and External
		/// are not written.
		/// </summary>
		public override void Write(XmlWriter xml)
		{
			xml.WriteAttributeString("layout", LayoutTypeEx.ToString(this.Layout));
			xml.WriteAttributeString("primaryLanguage", this.PrimaryLanguage.ToString());
			xml.WriteAttributeString("secondaryLanguage", this.SecondaryLanguage.ToString());
			xml.WriteAttributeString("thirdLanguage", this.ThirdLanguage.ToString());
			xml.WriteAttributeString("fourthLanguage", this.FourthLanguage.ToString());
			this.OutputCommonSettings.Write(xml);
			this.OutputWordProcSettings.Write(xml);
			this.OutputImageSettings.Write(xml);
		}
	}

	internal class OutputRtf : Plugin
	{
		private class Context : DraneTia.OutputContext
		{
			public Context(Settings settings) : base(settings as OutputRtfSettings)
			{
			}

			/// <summary>
			/// Rebuilds the parameters from the current settings so the run uses their latest
			/// values.
			/// </summary>
			protected override void UpdateParameters(IPSxCore.Plugin plugin)
			{
				((OutputRtfSettings)base.Settings).UpdateOutputParameters();
			}

			protected override void BeginDocument()
			{
				OutputRtfSettings outputRtfSettings = (OutputRtfSettings)base.Settings;
				Folder document = Stream.Global.Document;
				// An External path wins. Otherwise the file name is the document's Guid plus
				// ".rtf" inside Output, so two documents with the same Name do not collide.
				if (string.IsNullOrEmpty(outputRtfSettings.External))
				{
					this.outputPath = System.IO.Path.Combine(outputRtfSettings.Output, document.Guid + ".rtf");
				}
				else
				{
					this.outputPath = outputRtfSettings.External;
				}
				if (string.IsNullOrEmpty(this.outputPath))
				{
					throw new System.ArgumentNullException("OutputPath");
				}
				base.BeginDocument(document.Name + ".rtf");
			}

			protected override void EndDocument()
			{
				OutputRtfSettings outputRtfSettings = (OutputRtfSettings)base.Settings;
				// Goes through the lazy getter, so a parameters object exists even if
				// UpdateParameters never ran.
				base.EndDocument("OutputRtf", outputRtfSettings.RtfOutputParameters);
			}
		}

		/// <summary>
		/// This cast and the ones below throw InvalidCastException if the context was not created
		/// by this plugin's Begin.
		/// </summary>
		public override void Abort(IPSxCore.IPluginContext context)
		{
			((DraneTia.OutputRtf.Context)context).Abort();
		}

		public override IPSxCore.IPluginContext Begin(IPSxCore.Settings settings)
		{
			return new DraneTia.OutputRtf.Context(settings);
		}

		public override void End(IPSxCore.IPluginContext context)
		{
			((DraneTia.OutputRtf.Context)context).End();
		}

		public override void Free(IPSxCore.IPluginContext context)
		{
			((DraneTia.OutputRtf.Context)context).Free();
		}

		public override void Run(IPSxCore.IPluginContext context)
		{
			((DraneTia.OutputRtf.Context)context).AddImage(this);
		}

		public override bool Execute(string path)
		{
			// Uses fresh default settings, not any configured instance.
			return new DraneTia.OutputRtf.Context(new DraneTia.OutputRtfSettings()).Execute(path);
		}

		public override IPSxCore.PluginFactory Factory
		{
			get
			{
				return DraneTia.OutputRtfFactory.Instance;
			}
		}
	}
}
