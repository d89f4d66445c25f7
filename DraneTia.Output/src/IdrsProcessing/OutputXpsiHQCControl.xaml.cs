/*
 * Edits the high-quality compression settings of an XPS output: OCR languages, a quality level and
 * bookmark creation. BeginEdit copies the stored settings into the control and turns the quality
 * enum into a level from 1 to 9. EndEdit maps the level back, fixes the XPS type and compression
 * level, and writes every value back before asking the settings to update their output parameters.
 * The XAML binds to Quality, QualityDisplay and CreateBookmarks through the DataContext set in the
 * constructor.
 */
using RenvaVel;
using IPSxCore;
using DraneTia;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFLocalizeExtension.Engine;

namespace IdrsProcessing
{
    /// <summary>
    /// Interaction logic for OutputXpsiHQCControl.xaml
    /// </summary>
    public partial class OutputXpsiHQCControl : EditableControl
    {
        /// <summary>
        /// The settings object is edited in place, but nothing is written to it until EndEdit.
        /// </summary>
        private bool createBookmarks;
        private OutputXpsSettings settings;

        /// <summary>
        /// QualityDisplay is derived from quality, so the setter raises a change for both.
        /// </summary>
        public int Quality { get { return quality; } set { quality = value; OnPropertyChanged("Quality"); OnPropertyChanged("QualityDisplay"); } }

        public string QualityDisplay
        {
            get
            {
                // Levels 1 to 8 each have their own label. Level 9 and any value outside 1–8 show
                // the maximal-quality label.
                switch (quality)
                {
                    case 1:
                        return LocalizeDictionary.GetString("MinimalSize");
                    case 2:
                        return LocalizeDictionary.GetString("VerySmallSize");
                    case 3:
                        return LocalizeDictionary.GetString("SmallSize");
                    case 4:
                        return LocalizeDictionary.GetString("FavorSizeOverQuality");
                    case 5:
                        return LocalizeDictionary.GetString("Medium");
                    case 6:
                        return LocalizeDictionary.GetString("FavorQualityOverSize");
                    case 7:
                        return LocalizeDictionary.GetString("HighQuality");
                    case 8:
                        return LocalizeDictionary.GetString("VeryHighQuality");
                    default:
                        return LocalizeDictionary.GetString("MaximalQuality");
                }
            }
        }

        /// <summary>
        /// Starts at 5, the medium level. It keeps its previous value if BeginEdit meets an enum
        /// member not listed there.
        /// </summary>
        private int quality = 5;

        public bool CreateBookmarks { get { return createBookmarks; } set { createBookmarks = value; OnPropertyChanged("CreateBookmarks"); } }

        public OutputXpsiHQCControl(OutputXpsSettings settings)
        {
            this.settings = settings;
            DataContext = this;
            InitializeComponent();
        }

        public override void BeginEdit()
        {
            // The four stored language codes are passed in order, from primary to fourth.
            ctrlLanguages.SetLanguages(new int[] { settings.PrimaryLanguage, settings.SecondaryLanguage, settings.ThirdLanguage, settings.FourthLanguage});
            
            // The level is a place on a scale from smallest size to highest quality, not the order
            // of the case labels. VerySmall is 2 and Small is 3; Excellent is 8 and SuperQuality
            // is 9. EndEdit uses the inverse mapping.
            switch (settings.OutputIhqcSettings.QualityFactor)
            {
                case IDRSNET.CIhqcParameters.eQualityFactor.Minimal:
                    Quality = 1;
                    break;
                case IDRSNET.CIhqcParameters.eQualityFactor.Small:
                    Quality = 3;
                    break;
                case IDRSNET.CIhqcParameters.eQualityFactor.VerySmall:
                    Quality = 2;
                    break;
                case IDRSNET.CIhqcParameters.eQualityFactor.BestCompression:
                    Quality = 4;
                    break;
                case IDRSNET.CIhqcParameters.eQualityFactor.Normal:
                    Quality = 5;
                    break;
                case IDRSNET.CIhqcParameters.eQualityFactor.BestQuality:
                    Quality = 6;
                    break;
                case IDRSNET.CIhqcParameters.eQualityFactor.Good:
                    Quality = 7;
                    break;
                case IDRSNET.CIhqcParameters.eQualityFactor.SuperQuality:
                    Quality = 9;
                    break;
                case IDRSNET.CIhqcParameters.eQualityFactor.Excellent:
                    Quality = 8;
                    break;
            }

            CreateBookmarks = settings.CreateBookmark;
        }

        public override void EndEdit()
        {
            // Every EndEdit sets the type coded "ihqc", or null if XpsType.All has no such type.
            settings.XpsType = XpsType.All.FirstOrDefault(x => x.Code == "ihqc");

            // The compression level is fixed; the control offers no choice for it.
            settings.OutputIhqcSettings.CompressionLevel = IDRSNET.CIhqcParameters.eCompressionLevel.NoHuge;

            // Inverse of the mapping in BeginEdit. A level outside 1–9 is stored as Excellent, the
            // same as 8.
            switch (quality)
            {
                case 1:
                    settings.OutputIhqcSettings.QualityFactor = IDRSNET.CIhqcParameters.eQualityFactor.Minimal;
                    break;
                case 3:
                    settings.OutputIhqcSettings.QualityFactor = IDRSNET.CIhqcParameters.eQualityFactor.Small;
                    break;
                case 2:
                    settings.OutputIhqcSettings.QualityFactor = IDRSNET.CIhqcParameters.eQualityFactor.VerySmall;
                    break;
                case 4:
                    settings.OutputIhqcSettings.QualityFactor = IDRSNET.CIhqcParameters.eQualityFactor.BestCompression;
                    break;
                case 5:
                    settings.OutputIhqcSettings.QualityFactor = IDRSNET.CIhqcParameters.eQualityFactor.Normal;
                    break;
                case 6:
                    settings.OutputIhqcSettings.QualityFactor = IDRSNET.CIhqcParameters.eQualityFactor.BestQuality;
                    break;
                case 7:
                    settings.OutputIhqcSettings.QualityFactor = IDRSNET.CIhqcParameters.eQualityFactor.Good;
                    break;
                case 9:
                    settings.OutputIhqcSettings.QualityFactor = IDRSNET.CIhqcParameters.eQualityFactor.SuperQuality;
                    break;
                case 8:
                    settings.OutputIhqcSettings.QualityFactor = IDRSNET.CIhqcParameters.eQualityFactor.Excellent;
                    break;
                default:
                    settings.OutputIhqcSettings.QualityFactor = IDRSNET.CIhqcParameters.eQualityFactor.Excellent;
                    break;
            }

            settings.CreateBookmark = CreateBookmarks;

            // Languages are read back from the language control, so they include any changes made
            // there since BeginEdit.
            settings.PrimaryLanguage = ctrlLanguages.PrimaryLanguage;
            settings.SecondaryLanguage = ctrlLanguages.SecondaryLanguage;
            settings.ThirdLanguage = ctrlLanguages.ThirdLanguage;
            settings.FourthLanguage = ctrlLanguages.FourthLanguage;

            // Called last, after every field above is set, so the derived parameters see the new
            // values.
            settings.UpdateOutputParameters();
        }
    }
}
