/*
 * Adds a DOCX output stage to the plugin host. It follows the same pattern: the factory keeps a
 * static Instance, the settings gather options into a CDocxOutputParameters through
 * UpdateOutputParameters, and the Context chooses a path when a document begins and hands over the
 * parameters when it ends. Unlike the RTF settings, Read sends every attribute through SetOption,
 * and the constructor leaves the four languages to the base class.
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
using RenvaVel;
using IPSxCore;

namespace DraneTia
{
	public class OutputWordFactory : PluginFactory
	{
		/// <summary>
		/// Set by each constructed factory. OutputWordSettings passes it to its base, so a factory
		/// must be built first.
		/// </summary>
		internal static PluginFactory Instance
		{
			get;
			private set;
		}

		public OutputWordFactory()
		{
			DraneTia.OutputWordFactory.Instance = this;
			this.Description = new IPSxCore.PluginDescription("Output", "OutputWord", "Output word", "Output document in .docx file format", 1, 0);
		}

		public override Plugin CreateInstance(IService service)
		{
			return new DraneTia.OutputWord();
		}

		public override Settings CreateSettings()
		{
			return new DraneTia.OutputWordSettings();
		}

		public override Control CreateUserInterface(Settings settings, object parameter)
		{
			// Receives null when the settings are not OutputWordSettings.
			return new OutputWordControl(settings as OutputWordSettings);
		}
	}

	public class OutputWordSettings : DraneTia.OutputSettings
	{
		public string Output
		{
			get;
			private set;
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

		public OutputImageSettings OutputImageSettings
		{
			get;
			set;
		}

		private CDocxOutputParameters docXOutputParameters;

		/// <summary>
		/// Created from the current Layout on first read and not rebuilt when Layout changes later.
		/// UpdateOutputParameters replaces it.
		/// </summary>
		public CDocxOutputParameters WordOutputParameters
		{
			get
			{
				return this.docXOutputParameters ?? (this.docXOutputParameters = new CDocxOutputParameters(this.Layout));
			}
			set
			{
				this.docXOutputParameters = value;
			}
		}

		private eLayoutType layout;

		/// <summary>
		/// The change notification fires only when the value differs.
		/// </summary>
		public eLayoutType Layout
		{
			get
			{
				return this.layout;
			}
			set
			{
				if (value == this.layout)
				{
					return;
				}
				this.layout = value;
				base.OnPropertyChanged("Layout");
			}
		}

		/// <summary>
		/// The common settings are given the same OutputWordProcSettings instance that this object
		/// holds.
		/// </summary>
		internal OutputWordSettings() : base(DraneTia.OutputWordFactory.Instance)
		{
			this.OutputWordProcSettings = new OutputWordProcSettings();
			this.OutputImageSettings = new OutputImageSettings();
			this.OutputCommonSettings = new OutputCommonSettings(CommonSettingsUse.IncludeGraphics | CommonSettingsUse.RetainColorMode | CommonSettingsUse.JpegQualityFactor | CommonSettingsUse.MergeLinesIntoParagraphs | CommonSettingsUse.AddImageAsPageBackground, this.OutputWordProcSettings, false);
			this.Layout = eLayoutType.CreateBodyText;
			this.IconString = "docx";
		}

		/// <summary>
		/// Writing the layout field directly raises no change notification on the copy. The
		/// parameters object is shared by reference; reading WordOutputParameters here creates it
		/// if it is still null.
		/// </summary>
		public override object Clone()
		{
			OutputWordSettings settings = new OutputWordSettings();
			settings.OutputCommonSettings = (OutputCommonSettings)this.OutputCommonSettings.Clone();
			settings.OutputWordProcSettings = (OutputWordProcSettings)this.OutputWordProcSettings.Clone();
			settings.OutputImageSettings = (OutputImageSettings)this.OutputImageSettings.Clone();
			settings.WordOutputParameters = this.WordOutputParameters;
			settings.layout = this.Layout;
			settings.Output = this.Output;
			settings.CopyBase(this);
			return settings;
		}

		/// <summary>
		/// Returns true only for "output". A null or empty name or value returns false without any
		/// change, and unknown names go to base.SetOption.
		/// </summary>
		public override bool SetOption(string name, string value)
		{
			bool result = false;
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(value))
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
				// A non-empty External replaces the folder-plus-Guid path in BeginDocument.
				base.External = value;
				break;
			case "promptforsettings":
			{
				bool promptForSettings;
				if (this.OutputCommonSettings != null && bool.TryParse(value, out promptForSettings))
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
				// Layout changes only when parsing succeeds, so unknown text keeps the current
				// value.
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
		/// Each attribute of the element is routed through SetOption by name. Attributes without a
		/// case here, including the language attributes that Write emits, are handled by
		/// base.SetOption.
		/// </summary>
		public override void Read(XmlReader xml)
		{
			xml.MoveToFirstAttribute();
			do
			{
				this.SetOption(xml.Name, xml.Value);
			}
			while (xml.MoveToNextAttribute());
			this.OutputCommonSettings.Read(xml);
			this.OutputWordProcSettings.Read(xml);
			this.OutputImageSettings.Read(xml);
			// Runs after the sub-settings have read the reader, since it copies their values.
			// IsModified is reset afterwards so that loaded settings count as unchanged.
			this.UpdateOutputParameters(false);
			base.IsModified = false;
		}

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

		/// <summary>
		/// Returns the field as is, so it is null until UpdateOutputParameters or the
		/// WordOutputParameters getter has created it.
		/// </summary>
		public override CDocumentOutputParameters GetOutputParameters()
		{
			return this.docXOutputParameters;
		}

		public void UpdateOutputParameters(bool repair = false)
		{
			this.docXOutputParameters = new CDocxOutputParameters(this.Layout);
			// Page-background mode needs both RetainWordAndParagraphFmt and the common flag. In
			// that mode IncludeGraphics is forced false and RetainColorMode is not copied, keeping
			// the parameters object's own default.
			bool addImageAsPageBackground = this.Layout == eLayoutType.RetainWordAndParagraphFmt && this.OutputCommonSettings.AddImageAsPageBackground;
			this.docXOutputParameters.IncludeGraphics = (this.OutputCommonSettings.IncludeGraphics && !addImageAsPageBackground);
			this.docXOutputParameters.ImageResolution = this.OutputImageSettings.Resolution;
			// The Id is cast straight to ColorMode, so the two numberings must agree.
			this.docXOutputParameters.OutputImageColorMode = (ColorMode)this.OutputImageSettings.OutputImageType.Id;
			this.docXOutputParameters.MergeLinesIntoParagraph = this.OutputCommonSettings.MergeLinesIntoParagraphs;
			this.docXOutputParameters.JpegQualityFactor = this.OutputCommonSettings.JpegQualityFactor;
			if (this.Layout != eLayoutType.CreateBodyText && !addImageAsPageBackground)
			{
				this.docXOutputParameters.RetainColorMode = this.OutputCommonSettings.RetainColorMode;
			}
			this.docXOutputParameters.AddImageAsPageBackground = addImageAsPageBackground;
			this.docXOutputParameters.ColumnMode = this.OutputWordProcSettings.ColumnMode;
			this.docXOutputParameters.SetPreferredDocumentSizes(this.OutputWordProcSettings.GetIdrsDocumentSizes());
		}
	}

	internal class OutputWord : Plugin
	{
		private class Context : DraneTia.OutputContext
		{
			public Context(Settings settings) : base((OutputWordSettings)settings)
			{
			}

			protected override void UpdateParameters(IPSxCore.Plugin plugin)
			{
				((OutputWordSettings)base.Settings).UpdateOutputParameters(true);
			}

			protected override void BeginDocument()
			{
				OutputWordSettings outputWordSettings = (OutputWordSettings)base.Settings;
				Folder document = Stream.Global.Document;
				// External wins when non-empty. Otherwise the file is named after the document's
				// Guid plus ".docx" inside Output.
				if (string.IsNullOrEmpty(outputWordSettings.External))
				{
					this.outputPath = System.IO.Path.Combine(outputWordSettings.Output, document.Guid + ".docx");
				}
				else
				{
					this.outputPath = outputWordSettings.External;
				}
				if (string.IsNullOrEmpty(this.outputPath))
				{
					throw new System.ArgumentNullException("OutputPath");
				}
				base.BeginDocument(document.Name + ".docx");
			}

			protected override void EndDocument()
			{
				OutputWordSettings outputWordSettings = (OutputWordSettings)base.Settings;
				// The lazy getter guarantees a parameters object even when UpdateParameters was
				// skipped.
				base.EndDocument("OutputWord", outputWordSettings.WordOutputParameters);
			}
		}

		/// <summary>
		/// These casts throw InvalidCastException for a context not created by this plugin's Begin.
		/// </summary>
		public override void Abort(IPSxCore.IPluginContext context)
		{
			((DraneTia.OutputWord.Context)context).Abort();
		}

		public override IPSxCore.IPluginContext Begin(IPSxCore.Settings settings)
		{
			return new DraneTia.OutputWord.Context(settings);
		}

		public override void End(IPSxCore.IPluginContext context)
		{
			((DraneTia.OutputWord.Context)context).End();
		}

		public override void Free(IPSxCore.IPluginContext context)
		{
			((DraneTia.OutputWord.Context)context).Free();
		}

		public override void Run(IPSxCore.IPluginContext context)
		{
			((DraneTia.OutputWord.Context)context).AddImage(this);
		}

		public override bool Execute(string path)
		{
			// Runs with newly constructed default settings rather than any configured ones.
			return new DraneTia.OutputWord.Context(new DraneTia.OutputWordSettings()).Execute(path);
		}

		public override IPSxCore.PluginFactory Factory
		{
			get
			{
				return DraneTia.OutputWordFactory.Instance;
			}
		}
	}
}
