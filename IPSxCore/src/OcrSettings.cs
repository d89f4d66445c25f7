using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;
using System.Windows.Media;
using System.Drawing;
using IPSxCore.Extensions;
using System.Windows;
using IDRSNET;
using System.Threading;
using Newtonsoft.Json;

namespace IPSxCore
    {
    /// <summary>
    /// Options de reconnaissance optique.
    /// </summary>
    public sealed class OcrSettings : RecognitionSettings
        {
        #region Private members

        /// <summary>
        /// Jeu de caractères définissant la langue.<br/>
        /// Peux être modifié pour du spécial.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static string englishCharset;

        /// <summary>
        /// Pile des langues courantes : utilisateur, projet, document, page.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly int[] currentLanguages = new int[] { 0, -6, -6, -6 };

        /// <summary>
        /// Environement de reconnaissance.<br/>
        /// Fichier propre au document a reconnaitre
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string recognitionEnvironment = "";

        /// <summary>
        /// Jeu de caractères.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string charset;

        /// <summary>
        /// Indique si un jeu de caractères spécifique est utilisé.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isCustomCharset;

        /// <summary>
        /// Profondeur de travail OCR.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int workDepth = 40;

        /// <summary>
        /// Hauteur de ligne minimum.
        /// </summary>
        private int minimumLineHeight = 5;

        /// <summary>
        /// Type de l'image. ???<br/>
        /// 0 -> Noire et Blanche<br/>
        /// 1 -> ???<br/>
        /// 2 -> NB+Gris<br/>
        /// 3 -> ???
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte type = 0;

        /// <summary>
        /// Fichier Lexique de l'utilisateur
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string userLexiconPath;
        /// <summary>
        /// Ancre de la zone.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string anchorText;
        /// <summary>
        /// Je 'charge' l'option CaptureSettings
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly CaptureOptions captureOptions = new CaptureOptions();

        /// <summary>
        /// Type de texte.
        /// </summary>
        private IdrsZone.TextTypeEx _textType = IdrsZone.TextTypeEx.Normal;

        /// <summary>
        /// Langue principale.
        /// </summary>
        private int _primaryLanguage = -1;

        /// <summary>
        /// Langue secondaire.
        /// </summary>
        private int _secondaryLanguage = 101;

        /// <summary>
        /// Troisième langue possible.
        /// </summary>
        private int _thirdLanguage = 101;

        /// <summary>
        /// Quatrième langue possible.
        /// </summary>
        private int _fourthLanguage = 101;
        #endregion

        #region Hauteur de ligne

        /// <summary>
        /// Hauteur de ligne utile.<br/>
        /// Taille minmum stocké en cache
        /// </summary>
        public int MinimumLineHeight
            {
            get { return minimumLineHeight; }
            set
                {
                // Returning on an equal value keeps listeners from being notified of no-op
                // assignments; most setters below follow the same guard-then-notify pattern.
                if (minimumLineHeight == value) return;
                minimumLineHeight = value;
                OnPropertyChanged("MinimumLineHeight");
                }
            }

        #endregion

        #region Languages

        // language dependant settings !
        // user,projet,document,page

        /// <summary>
        /// Langue de l'utilisateur.
        /// </summary>
        public static int UserLanguage
            {
            // Slot 0 of the static stack, shared with DefaultLanguage, so setting either one
            // changes both for every instance.
            get { return currentLanguages[0]; }
            set { currentLanguages[0] = value; }
            }

        /// <summary>
        /// Langue du projet.
        /// </summary>
        public static int ProjectLanguage
            {
            // Slot 1; the static initializer puts -6 here, the marker GetLanguage skips as unset.
            get { return currentLanguages[1]; }
            set { currentLanguages[1] = value; }
            }

        /// <summary>
        /// Langue du document.
        /// </summary>
        public static int DocumentLanguage
            {
            // Slot 2, also -6 until assigned; GetLanguage reads it for zone languages -1 and -2.
            get { return currentLanguages[2]; }
            set { currentLanguages[2] = value; }
            }

        /// <summary>
        /// Langue de la page.
        /// </summary>
        public static int PageLanguage
            {
            // Slot 3, the first slot GetLanguage visits for a zone language of -1.
            get { return currentLanguages[3]; }
            set { currentLanguages[3] = value; }
            }

        /// <summary>
        /// Langue effective : une valeur négative remonte la pile des langues (-1 page, -2 document, -3 projet, -4 utilisateur).
        /// </summary>
        /// <param name="zoneLanguage"></param>
        /// <returns></returns>
        public static int GetLanguage(int zoneLanguage)
            {
            // Zero and positive values are concrete languages and come back unchanged.
            if (zoneLanguage >= 0)
                return zoneLanguage;

            // The start index maps the relative value onto the stack: -1 starts at page (3), -2 at
            // document (2), -3 at project (1), -4 at user (0); -5 or below gives a negative start,
            // so the loop never runs and 0 is returned.
            for (int i = 4 + zoneLanguage; i >= 0; --i)
                {
                int language = currentLanguages[i];
                // Slots holding -6 are unset, so the search falls back one level toward the user
                // slot.
                if (language == -6)
                    continue;
                // The stored value is resolved again, so a slot holding another negative value is
                // read as a relative reference. Example: stack {0, -6, 7, -6} and zone -1: page is
                // -6 and skipped, document gives 7, and GetLanguage(7) returns 7.
                return GetLanguage(language);
                }
            // Reached when every visited slot held -6 or the start index was negative; the result
            // is 0, the same value the static initializer puts in the user slot.
            return 0;
            }

#endregion

        /// <summary>
        /// Type de texte de la zone.
        /// </summary>
        public IdrsZone.TextTypeEx TextType
            {
            get { return _textType; }
            set
                {
                // TextType selects special-font languages in DefaultCharset and CreateOcrContext,
                // and the handwriting variants in CreateIcrContext.
                if (_textType == value)
                    return;
                _textType = value;
                OnPropertyChanged("TextType");
                }
            }

        /// <summary>
        /// Séparation des caractères par défaut.
        /// </summary>
        public const bool defaultSeparateCharacters = false;

        /// <summary>
        /// Conserver les points de guidage par défaut.
        /// </summary>
        public const bool defaultKeepDotLeaders = false;

        /// <summary>
        /// Lecture des solutions alternatives par défaut.
        /// </summary>
        public const bool defaultReadAlternativeSolutions = false;

        /// <summary>
        /// Nettoyage des rectangles des blobs par défaut.
        /// </summary>
        public const bool defaultcleanupBlobRectangles = false;

        /// <summary>
        /// Initialise les options et relaie les changements des options de capture.
        /// </summary>
        public OcrSettings()
            {
            // Any PropertyChanged raised by the owned capture options reappears on this object
            // under the same property name.
            captureOptions.PropertyChanged += CaptureOptionsPropertyChanged;
            }

        /// <summary>
        /// Relaie le changement de propriété des options de capture.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CaptureOptionsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
            // The name is forwarded unchanged, so a binding on this object sees capture-option
            // changes as if they were its own properties.
            OnPropertyChanged(e.PropertyName);
            }

        public override object Clone()
            {
            // The new instance's constructor wires its own capture-options relay before the
            // inherited Copy fills it from this one.
            OcrSettings v = new OcrSettings();
            v.Copy(this);
            return v;
            }
        /// <summary>
        /// Compare avec un autre objet.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
            {
            // A non-OcrSettings argument becomes null through 'as', and the static overload then
            // returns false.
            return Equals(this, obj as OcrSettings);
            }
        /// <summary>
        /// Code de hachage basé sur le type.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
            {
            // Hashing only the image type stays consistent with Equals, which requires equal
            // types; settings that differ elsewhere simply share a hash value.
            return type;
            }
        /// <summary>
        /// Determine si deux OcrSettings sont égaux
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool Equals(OcrSettings left, OcrSettings right)
            {
            // Covers the same instance passed twice and both arguments null.
            if (ReferenceEquals(left, right))
                return true;

            if ((left == null) || (right == null))
                return false;

            // Languages are compared through their getters, which may first replace a negative
            // stored language with the library default; the custom-charset flag, anchor text,
            // unrecognized character and lexicon path take no part, so settings that differ only
            // there compare equal.
            return left.IsDetectingOrientation == right.IsDetectingOrientation &&
                left.TextType == right.TextType &&
                left.PrimaryLanguage == right.PrimaryLanguage &&
                left.SecondaryLanguage == right.SecondaryLanguage &&
                left.ThirdLanguage == right.ThirdLanguage &&
                left.FourthLanguage == right.FourthLanguage &&
                left.recognitionEnvironment == right.recognitionEnvironment &&
                left.charset == right.charset &&
                left.workDepth == right.WorkDepth &&
                left.minimumLineHeight == right.minimumLineHeight &&
                left.type == right.type;
            }
        /// <summary>
        /// Indique si la langue est la langue par défaut.
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public bool IsDefaultLanguage(int language = 0)
            {
            // Compares with the user slot of the static stack, so the answer can change when any
            // caller sets UserLanguage or DefaultLanguage; with the default argument 0 and the
            // initial stack it is true.
            return language == DefaultLanguage;
            }
        /// <summary>
        /// Indique si les options sont celles par défaut.
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public bool IsDefault(int language = 0)
            {
            // Default here means no environment, a charset stored as null or empty, work depth 40,
            // line height 20 and image type 0; the language check uses the argument, not this
            // instance's languages.
            return IsDefaultLanguage(language) &&
                string.IsNullOrEmpty(recognitionEnvironment) &&
                string.IsNullOrEmpty(charset) &&
                workDepth == 40 &&
                minimumLineHeight == 20 &&
                type == 0;
            }
        /// <summary>
        /// Langue par défaut de l'utilisateur récupère la langue de l'utilisateur
        /// </summary>
        public static int DefaultLanguage
            {
            // Same slot as UserLanguage: an alias, not a separate value.
            get { return currentLanguages[0]; }
            set { currentLanguages[0] = value; }
            }
        /// <summary>
        /// Langue principale, si non définie reprend la langue principale par défaut
        /// </summary>
        public int PrimaryLanguage
            {
            get
                {
                // A negative field is replaced in place by IdrsLanguage.Language.PrimaryLanguage
                // when read, without a change notification; the field starts at -1, so unless it
                // was set first, the first read fills it.
                if (_primaryLanguage < 0)
                    _primaryLanguage = IdrsLanguage.Language.PrimaryLanguage;
                return _primaryLanguage;
                }
            set
                {
                if (_primaryLanguage == value)
                    return;
                _primaryLanguage = value;
                OnPropertyChanged("PrimaryLanguage");
                }
            }

        /// <summary>
        /// Second langue As int
        /// </summary>
        public int SecondaryLanguage
            {
            get
                {
                // Same lazy fallback, but the field starts at 101, so the library value is only
                // fetched after a negative value was assigned.
                if (_secondaryLanguage < 0)
                    _secondaryLanguage = IdrsLanguage.Language.SecondaryLanguage;
                return _secondaryLanguage;
                }
            set
                {
                if (_secondaryLanguage == value)
                    return;
                _secondaryLanguage = value;
                OnPropertyChanged("SecondaryLanguage");
                }
            }
        /// <summary>
        /// Troisieme langue à utiliser
        /// </summary>
        public int ThirdLanguage
            {
            get
                {
                // Same lazy fallback as SecondaryLanguage, starting from 101.
                if (_thirdLanguage < 0)
                    _thirdLanguage = IdrsLanguage.Language.ThirdLanguage;
                return _thirdLanguage;
                }
            set
                {
                if (_thirdLanguage == value)
                    return;
                _thirdLanguage = value;
                OnPropertyChanged("ThirdLanguage");
                }
            }
        /// <summary>
        /// quatrième langue utiliser
        /// </summary>
        public int FourthLanguage
            {
            get
                {
                // Same lazy fallback as SecondaryLanguage, starting from 101.
                if (_fourthLanguage < 0)
                    _fourthLanguage = IdrsLanguage.Language.FourthLanguage;
                return _fourthLanguage;
                }
            set
                {
                if (_fourthLanguage == value)
                    return;
                _fourthLanguage = value;
                OnPropertyChanged("FourthLanguage");
                }
            }
        /// <summary>
        /// Récupère la liste des langues prisent en charges par l'ocr
        /// </summary>
        /// <returns></returns>
        public Int32Collection GetIdrsLanguages(int max = 32767)
            {
            // The primary language is always first and is included whatever its value.
            var languages = new Int32Collection { PrimaryLanguage };
            // An extra language is added only if it is set (not -1), differs from the primary, is
            // not lngIGNORE and CLngUtils.TestCompatibility accepts it with the primary. Example:
            // primary 7 and secondary 7 drops the secondary as a duplicate of the primary.
            if ((SecondaryLanguage != -1) && (SecondaryLanguage != PrimaryLanguage) && (SecondaryLanguage != (int)IDRSNET.Language.lngIGNORE) &&
                CLngUtils.TestCompatibility((IDRSNET.Language)SecondaryLanguage, (IDRSNET.Language)PrimaryLanguage))
                languages.Add(SecondaryLanguage);
            if ((ThirdLanguage != -1) && (ThirdLanguage != PrimaryLanguage) && (ThirdLanguage != (int)IDRSNET.Language.lngIGNORE) &&
                CLngUtils.TestCompatibility((IDRSNET.Language)ThirdLanguage, (IDRSNET.Language)PrimaryLanguage))
                languages.Add(ThirdLanguage);
            if ((FourthLanguage != -1) && (FourthLanguage != PrimaryLanguage) && (FourthLanguage != (int)IDRSNET.Language.lngIGNORE) &&
                CLngUtils.TestCompatibility((IDRSNET.Language)FourthLanguage, (IDRSNET.Language)PrimaryLanguage))
                languages.Add(FourthLanguage);

            // The list always holds at least the primary language, which CreateOcrContext relies
            // on when it reads languages[0].
            return languages;
            }
        /// <summary>
        /// Environement de reconnaissance.
        /// </summary>
        public string RecognitionEnvironment
            {
            get { return recognitionEnvironment; }
            set
                {
                if (value == recognitionEnvironment)
                    return;
                recognitionEnvironment = value;
                OnPropertyChanged("RecognitionEnvironment");
                }
            }
        /// <summary>
        /// Options de capture.
        /// </summary>
        public CaptureOptions CaptureOptions
            {
            get
                {
                // Each read copies the current line height into the capture options first, so
                // callers get them in sync with MinimumLineHeight.
                if (captureOptions != null)
                    captureOptions.MinimumLineHeight = this.MinimumLineHeight;
                return captureOptions;
                }
            }
        /// <summary>
        /// Indique si utilisation d'un SET de caractère spécifique.
        /// </summary>
        public bool IsCustomCharset
            {
            get { return isCustomCharset; }
            set
                {
                if (value == isCustomCharset)
                    return;
                // Charset is announced along with IsCustomCharset because the Charset getter
                // returns the stored set only while this flag is true.
                isCustomCharset = value;
                // special case when resetting custom charset
                OnPropertyChanged("Charset", "IsCustomCharset");
                }
            }

        private bool IsDefaultCharset(string value)
            {
            // Null or empty counts as default, as does a value equal to the computed
            // DefaultCharset, which depends on the text type and languages at the moment of the
            // call.
            return string.IsNullOrEmpty(value) || value.Equals(DefaultCharset);
            }

        /// <summary>
        /// Jeu de caractères.
        /// </summary>
        public string Charset
            {
            get
                {
                // The stored set is used only while the custom flag is on and the value is not
                // empty; otherwise the set is recomputed from the text type and languages on every
                // read.
                if ((isCustomCharset) && (!string.IsNullOrEmpty(charset)))
                    return charset;
                return DefaultCharset;
                }
            set
                {
                // Compared with the raw field, which holds null whenever the default is in effect.
                if (value == charset)
                    return;
                // A value matching the default is stored as null, so the charset keeps following
                // later language or text-type changes instead of freezing the current default, and
                // Write skips it.
                if (IsDefaultCharset(value))
                    {
                    charset = null;
                    OnPropertyChanged("IsDefaultCharset");
                    }
                else
                    charset = value;
                
                OnPropertyChanged("Charset");
                }
            }

        /// <summary>
        /// Caractère utilisé par défaut pour la substiution des caractères non identifiés.
        /// </summary>
        public string UnrecognizedCharacter
            {
            // Kept in the capture options rather than in this class, so the value travels with
            // CaptureOptions.
            get { return captureOptions.UnrecognizedCharacter; }
            set
                {
                // There is no equality guard here: every assignment notifies, even when the value
                // is unchanged.
                captureOptions.UnrecognizedCharacter = value;
                OnPropertyChanged("UnrecognizedCharacter");
                }
            }
        /// <summary>
        /// Profondeur de travail OCR
        /// </summary>
        public int WorkDepth
            {
            get { return workDepth; }
            set
                {
                if (value == workDepth)
                    return;
                workDepth = value;
                OnPropertyChanged("WorkDepth");
                }
            }
        /// <summary>
        /// Profondeur de travail au format IDRS.
        /// </summary>
        public IDRSNET.Workdepth IdrsWorkdepth
            {
            get
                {
                // Thresholds split the depth scale: below 10 Typed, 10 to 19 Fast, 20 to 59
                // Normal, 60 to 99 Careful, 100 or more Max; the default 40 reads as Normal.
                if (workDepth < 10)
                    return IDRSNET.Workdepth.WorkDepth_Typed;
                if (workDepth < 20)
                    return IDRSNET.Workdepth.WorkDepth_Fast;
                if (workDepth < 60)
                    return IDRSNET.Workdepth.WorkDepth_Normal;
                if (workDepth < 100)
                    return IDRSNET.Workdepth.WorkDepth_Careful;
                return IDRSNET.Workdepth.WorkDepth_Max;
                }
            set
                {
                int depth;
                // Each level maps to the lowest depth of its band, so a value set here reads back
                // as the same level; Normal stores 20, not the default 40.
                switch (value)
                    {
                    case IDRSNET.Workdepth.WorkDepth_Typed: // i.e. minimal
                        depth = 0;
                        break;

                    case IDRSNET.Workdepth.WorkDepth_Fast:
                        depth = 10;
                        break;

                    case IDRSNET.Workdepth.WorkDepth_Normal:
                        depth = 20;
                        break;

                    case IDRSNET.Workdepth.WorkDepth_Careful:
                        depth = 60;
                        break;

                    // Enum values not listed fall through to the same depth as Max.
                    default:
                    case IDRSNET.Workdepth.WorkDepth_Max:
                        depth = 100;
                        break;
                    }
                // Going through WorkDepth reuses its equality guard and change notification.
                WorkDepth = depth;
                }
            }
        /// <summary>
        /// Type de l'image à reconnaitre<br/>
        /// TextType_Normal=0<br/>
        /// TextType_HandPrinted=2 Bitmap Monochrome Only<br/>
        /// TextType_MagneticInk E13B font<br/>
        /// Box=4Bitmap Monochrome Only
        /// </summary>
        public byte Type
            {
            get { return type; }
            set
                {
                if (value == type)
                    return;
                type = value;
                OnPropertyChanged("Type");
                }
            }

        /// <summary>
        /// Calcule le jeu de caractères par défaut des langues.
        /// </summary>
        /// <param name="languages"></param>
        /// <returns></returns>
        public static string GetDefaultCharset(Int32Collection languages)
            {
            string charset = null;
            var count = languages.Count;
            // Zero or one language: an empty list falls back to the default language, resolved
            // through the static stack.
            if (count <= 1)
            {
            var language = count == 1 ? languages[0] : GetLanguage(DefaultLanguage);
            // Language 0 has its set computed once and cached in the static englishCharset, shared
            // by all instances.
            if (language == 0)
                {
                if (englishCharset == null)
                    englishCharset = CLngUtils.ComputeCharset((IDRSNET.Language)language);
                charset = englishCharset;
                }
            else
                charset = CLngUtils.ComputeCharset((IDRSNET.Language)language);
            }
        else
            {
            // Several languages are passed together as one IDRS array so CLngUtils computes a
            // single combined set.
            var idrsLanguages = new CIDRSObjArray<IDRSNET.Language>();
            foreach (var language in languages)
                idrsLanguages.Add((IDRSNET.Language)language);
                charset = CLngUtils.ComputeCharset(idrsLanguages);
           }
            return charset;
            }
        /// <summary>
        /// Récupère le set de charactère par défaut.
        /// </summary>
        public string DefaultCharset
            {
            get
                {
                // lngIGNORE means the text type is no special font; each special-font text type
                // selects a matching IDRS language whose set is used alone, regardless of the
                // configured languages.
                var language = IDRSNET.Language.lngIGNORE;
                if (TextType == IdrsZone.TextTypeEx.Cmc7)
                    language = IDRSNET.Language.lngCMC7;
                else if (TextType == IdrsZone.TextTypeEx.E13B)
                    language = IDRSNET.Language.lngE13B;
                else if (TextType == IdrsZone.TextTypeEx.OCRA1Alphanum)
                    language = IDRSNET.Language.lngOCRA1Alphanum;
                else if (TextType == IdrsZone.TextTypeEx.OCRA1Eurobank)
                    language = IDRSNET.Language.lngOCRA1Eurobank;
                else if (TextType == IdrsZone.TextTypeEx.OCRA1Numeric)
                    language = IDRSNET.Language.lngOCRA1Numeric;
                else if (TextType == IdrsZone.TextTypeEx.OCRB1Alphanum)
                    language = IDRSNET.Language.lngOCRB1Alphanum;
                else if (TextType == IdrsZone.TextTypeEx.OCRB1Eurobank)
                    language = IDRSNET.Language.lngOCRB1Eurobank;
                else if (TextType == IdrsZone.TextTypeEx.OCRB1Numeric)
                    language = IDRSNET.Language.lngOCRB1Numeric;
                if (language != IDRSNET.Language.lngIGNORE)
                    {
                    var set = CLngUtils.ComputeCharset(language);
                    return set;
                    }

                // Ordinary text takes the set from the filtered language list, the same list
                // CreateOcrContext uses.
                return GetDefaultCharset(GetIdrsLanguages());
                }
            }

        /// <summary>
        /// Crée le contexte ICR.
        /// </summary>
        /// <returns></returns>
        public IDRSNET.COcrContext CreateIcrContext()
            {
            // PrimaryLanguage has already replaced negatives, so GetLanguage passes it through
            // unless the library default itself is negative.
            var pLanguage = GetLanguage(this.PrimaryLanguage);

            // The ICR context is built from the primary language alone, not from the filtered
            // list.
            var icrContext = new IDRSNET.COcrContext((IDRSNET.Language)pLanguage)
                {
                TextType = (IDRSNET.TextType)(int)type,
            };

            // Without the custom flag, no character set is assigned here.
            if (this.IsCustomCharset)
                icrContext.CharacterSet = Charset;

            // HandPrintBox maps to TextType_HandPrinted, HandPrint to TextType_ManuscriptPad, and
            // every other zone text type to TextType_MonoCharPrintedUppercase.
            var texttype = TextType == IdrsZone.TextTypeEx.HandPrintBox ? IDRSNET.TextType.TextType_HandPrinted : TextType != IdrsZone.TextTypeEx.HandPrint ? IDRSNET.TextType.TextType_MonoCharPrintedUppercase : IDRSNET.TextType.TextType_ManuscriptPad;

            // This assignment sets the context's final text type, replacing the one taken from the
            // image type in the initializer.
            icrContext.TextType = texttype;
            return icrContext;
            }
        /// <summary>
        /// Ancre de la zone.
        /// </summary>
        public string AnchorText
            {
            get { return anchorText; }
            set
                {
                if (string.Equals(value, anchorText))
                    return;
                anchorText = value;
                OnPropertyChanged("AnchorText");
                }
            }

        /// <summary>
        /// Crée le contexte OCR.
        /// </summary>
        /// <returns></returns>
        public IDRSNET.COcrContext CreateOcrContext()
            {
            IDRSNET.COcrContext ocrContext;
            // Starts at TextType_Normal; each branch below sets it to that same value.
            IDRSNET.TextType textype = IDRSNET.TextType.TextType_Normal;

            // -1 means no special-font language; the branches below set it for CMC7, E13B and the
            // OCR-A and OCR-B variants.
            int language = -1;
            if (TextType == IdrsZone.TextTypeEx.DotMatrix)
                textype = IDRSNET.TextType.TextType_Normal;

            if (TextType == IdrsZone.TextTypeEx.Cmc7)
            {
                textype = IDRSNET.TextType.TextType_Normal;
                language = (int)IDRSNET.Language.lngCMC7;
            }

            if (TextType == IdrsZone.TextTypeEx.E13B)
            {
                textype = IDRSNET.TextType.TextType_Normal;
                language = (int)IDRSNET.Language.lngE13B;
            }
            if (TextType == IdrsZone.TextTypeEx.OCRA1Numeric || TextType == IdrsZone.TextTypeEx.OCRA1Alphanum || TextType == IdrsZone.TextTypeEx.OCRA1Eurobank)
            {
                textype = IDRSNET.TextType.TextType_Normal;

                if (TextType == IdrsZone.TextTypeEx.OCRA1Numeric)
                    language = (int)IDRSNET.Language.lngOCRA1Numeric;
                if (TextType == IdrsZone.TextTypeEx.OCRA1Alphanum)
                    language = (int)IDRSNET.Language.lngOCRA1Alphanum;
                if (TextType == IdrsZone.TextTypeEx.OCRA1Eurobank)
                    language = (int)IDRSNET.Language.lngOCRA1Eurobank;
            }

            if (TextType == IdrsZone.TextTypeEx.OCRB1Numeric || TextType == IdrsZone.TextTypeEx.OCRB1Alphanum || TextType == IdrsZone.TextTypeEx.OCRB1Eurobank)
            {
                textype = IDRSNET.TextType.TextType_Normal;

                if (TextType == IdrsZone.TextTypeEx.OCRB1Numeric)
                    language = (int)IDRSNET.Language.lngOCRB1Numeric;
                if (TextType == IdrsZone.TextTypeEx.OCRB1Alphanum)
                    language = (int)IDRSNET.Language.lngOCRB1Alphanum;
                if (TextType == IdrsZone.TextTypeEx.OCRB1Eurobank)
                    language = (int)IDRSNET.Language.lngOCRB1Eurobank;
            }
            if (language < 0)    // otherwise is a special language !
            { 
                var languages = GetIdrsLanguages();
                // A single language goes to the single-language factory overload and several to
                // the list overload, both also receiving the image type.
                if (languages.Count > 1)
                    ocrContext = IdrsExtensions.OCRContextFactory.Create(languages, type);
                else
                    ocrContext = IdrsExtensions.OCRContextFactory.Create(languages[0], type);
            }
            else
                ocrContext = IdrsExtensions.OCRContextFactory.Create(language, type);

            // Uses the Charset getter, which returns the stored set or, when that is empty,
            // DefaultCharset.
            if (isCustomCharset)
                ocrContext.CharacterSet = Charset;

            // Checks the first language of the built context, so special-font languages that
            // arrive through the language list rather than TextType are handled too; every case
            // sets TextType_Normal.
            if (ocrContext.Languages.Count > 0)
                {
                switch (ocrContext.Languages[0])
                    {
                    case IDRSNET.Language.lngCMC7:
                        textype = IDRSNET.TextType.TextType_Normal;
                        break;
                    case IDRSNET.Language.lngE13B:
                        textype = IDRSNET.TextType.TextType_Normal;
                        break;
                    case IDRSNET.Language.lngOCRA1Alphanum:
                    case IDRSNET.Language.lngOCRA1Eurobank:
                    case IDRSNET.Language.lngOCRA1Numeric:
                        textype = IDRSNET.TextType.TextType_Normal;
                        break;
                    case IDRSNET.Language.lngOCRB1Alphanum:
                    case IDRSNET.Language.lngOCRB1Eurobank:
                    case IDRSNET.Language.lngOCRB1Numeric:
                        textype = IDRSNET.TextType.TextType_Normal;
                        break;
                    }
                }

            // Applied last, so it replaces whatever text type the factory gave the context.
            ocrContext.TextType = textype;
            return ocrContext;
            }
        /// <summary>
        /// Ecriture en attribut XML
        /// </summary>
        /// <param name="xml"></param>
        public override void Write(XmlWriter xml)
            {
            // Base attributes go first, and every attribute must come before any child element,
            // since an XmlWriter cannot add attributes once element content has started.
            base.Write(xml);
            // An attribute is omitted when it equals its default, so Read leaves that field as it
            // was; SetAttribute matches the name 'workdepth' ignoring case.
            if (workDepth != 40)
                xml.WriteAttributeString("workdepth", workDepth.ToString());
            if (minimumLineHeight != 20)
                xml.WriteAttributeString("minimumLineHeight", minimumLineHeight.ToString());
            if (type != 0)
                xml.WriteAttributeString("type", type.ToString());
            // Written as a number; Enum.TryParse in SetAttribute accepts numeric strings as well
            // as names.
            if (TextType != 0)
                xml.WriteAttributeString("textType", (int)TextType);
            // The raw fields are written instead of the getters, so writing does not trigger the
            // lazy library-default lookup; a primary language never read is written as -1.
            if (_primaryLanguage != 101)
                xml.WriteAttributeString("primaryLanguage", _primaryLanguage.ToString());
            if (_secondaryLanguage != 101)
                xml.WriteAttributeString("secondaryLanguage", _secondaryLanguage.ToString());
            if (_thirdLanguage != 101)
                xml.WriteAttributeString("thirdLanguage", _thirdLanguage.ToString());
            if (_fourthLanguage != 101)
                xml.WriteAttributeString("fourthLanguage", _fourthLanguage.ToString());
            // Only true is written; a missing attribute leaves the flag unchanged on reload.
            if (isCustomCharset)
                xml.WriteAttributeString("isCustomCharset", bool.TrueString);

            // Always written as an element, which Read picks up with ReadString.
            xml.WriteElement("recognitionEnvironment", recognitionEnvironment);

            // A default charset is stored as null and not written, so a reload keeps following the
            // languages; CDATA keeps the characters of a set as they are.
            if (!IsDefaultCharset(charset))
                xml.WriteElementAsCData("charset", charset);

            // The tilde is the value SetDefault gives, so only other characters are saved.
            if (UnrecognizedCharacter != "~")
                xml.WriteElementAsCData("unrecognizedCharacter", UnrecognizedCharacter);
            xml.WriteElement("userLexiconPath", userLexiconPath);
            xml.WriteElement("anchorText", anchorText);
            }
        /// <summary>
        /// Renseigne les attributs XML
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public override void SetAttribute(string name, string value)
            {
            // Names match ignoring case. Numeric values go through int.Parse or byte.Parse, which
            // throw on malformed text, leaving attributes already applied in place.
            if (name.Equals("workDepth", StringComparison.InvariantCultureIgnoreCase))
                WorkDepth = int.Parse(value);
            else if (name.Equals("minimumLineHeight", StringComparison.InvariantCultureIgnoreCase))
                MinimumLineHeight = int.Parse(value);
            else if (name.Equals("type", StringComparison.InvariantCultureIgnoreCase))
                Type = byte.Parse(value);
            else if (name.Equals("textType", StringComparison.InvariantCultureIgnoreCase))
                {
                // TryParse accepts a name or a number; text it cannot parse leaves TextType
                // unchanged instead of throwing.
                if (Enum.TryParse(value, out IdrsZone.TextTypeEx tt))
                    TextType = tt;
                }
            else if (name.Equals("recognitionEnvironment", StringComparison.InvariantCultureIgnoreCase))
                this.RecognitionEnvironment = value;
            else if (name.Equals("isCustomCharset", StringComparison.InvariantCultureIgnoreCase))
                this.IsCustomCharset = bool.Parse(value);
            else if (name.Equals("unrecognizedCharacter", StringComparison.InvariantCultureIgnoreCase))
                this.UnrecognizedCharacter = value;
            else if (name.Equals("charset", StringComparison.InvariantCultureIgnoreCase))
                Charset = value;
            else if (name.Equals("language", StringComparison.InvariantCultureIgnoreCase))
                {
                // 'language' is accepted as another name for the primary language.
                PrimaryLanguage = int.Parse(value);
                }
            else if (name.Equals("primaryLanguage", StringComparison.InvariantCultureIgnoreCase))
                {
                PrimaryLanguage = int.Parse(value);
                }
            else if (name.Equals("secondaryLanguage", StringComparison.InvariantCultureIgnoreCase))
                SecondaryLanguage = int.Parse(value);
            else if (name.Equals("thirdLanguage", StringComparison.InvariantCultureIgnoreCase))
                ThirdLanguage = int.Parse(value);
            else if (name.Equals("fourthLanguage", StringComparison.InvariantCultureIgnoreCase))
                FourthLanguage = int.Parse(value);
            else
                base.SetAttribute(name, value);
            }

        /// <summary>
        /// Parametrage par défaut de l'OCR.
        /// </summary>
        public override void SetDefault()
            {
            // Base defaults are applied first; languages and TextType are not touched here.
            base.SetDefault();
            RecognitionEnvironment = "";
            // The Charset setter stores null; the custom flag is cleared afterwards, so both the
            // stored set and the flag end up reset.
            Charset = null;
            WorkDepth = 40;
            // Write and IsDefault treat 20 as the default line height.
            MinimumLineHeight = 20;
            Type = 0;
            this.AnchorText = null;
            this.IsCustomCharset = false;
            // This setter notifies even when the value is already a tilde.
            this.UnrecognizedCharacter = "~";
            }
        /// <summary>
        /// Lecture de la configuration XML.
        /// </summary>
        /// <param name="xml"></param>
        public override void Read(XmlReader xml)
            {
            // The starting depth bounds the loop: reading stops at the first later node at or
            // above it, the end of this element.
            var depth = xml.Depth;
            while (true)
                {
                // Known child elements are read by name; any other element, including the settings
                // element itself, is handled through its attributes.
                if (xml.NodeType == XmlNodeType.Element)
                    {
                    var name = xml.Name;
                    if (name.Equals("language", StringComparison.InvariantCultureIgnoreCase))
                        {
                        // Element form of the primary language; int.Parse throws on content that
                        // is not a number.
                        PrimaryLanguage = int.Parse(xml.ReadElementContentAsString());
                        }
                    else if (name.Equals("anchorText", StringComparison.InvariantCultureIgnoreCase))
                        {
                        // MoveToContent then Read steps onto the text or CDATA child, whose Value
                        // is the stored string; the Read at the end of the loop then moves on.
                        xml.MoveToContent();
                        xml.Read();
                        this.AnchorText = xml.Value;
                        }
                    else if (name.Equals("charset", StringComparison.InvariantCultureIgnoreCase))
                        {
                        // Assigned through the Charset setter, so a value equal to the computed
                        // default is kept as null.
                        xml.MoveToContent();
                        xml.Read();
                        this.Charset = xml.Value;
                        }
                    else if (name.Equals("unrecognizedCharacter", StringComparison.InvariantCultureIgnoreCase))
                        {
                        xml.MoveToContent();
                        xml.Read();
                        this.UnrecognizedCharacter = xml.Value;
                        }
                    else if (name.Equals("recognitionEnvironment", StringComparison.InvariantCultureIgnoreCase))
                        {
                        // Write keeps it in an element; ReadString leaves the reader on its end.
                        this.RecognitionEnvironment = xml.ReadString();
                        }
                    else
                        {
                        // If the element has attributes the reader now sits on the first one;
                        // otherwise it stays on the element and the attribute block below is
                        // skipped.
                        xml.MoveToFirstAttribute();
                        }
                    }
                if (xml.NodeType == XmlNodeType.Attribute)
                    {
                    do
                        {
                        // Each attribute goes through SetAttribute, which applies known names and
                        // passes the rest to the base class.
                        SetAttribute(xml.Name, xml.Value);
                        }
                    while (xml.MoveToNextAttribute());
                    }

                // Read from an attribute node moves to the node after its element; the loop ends
                // at the end of input or when the reader climbs back to the starting depth.
                if (!xml.Read() || xml.Depth <= depth)
                    break;
                }
            // Settings whose primary language is an OCR-A language get the matching text type, so
            // DefaultCharset and CreateOcrContext treat the zone as that special font.
            if (PrimaryLanguage == (int)IDRSNET.Language.lngOCRA1Numeric)
                TextType = IdrsZone.TextTypeEx.OCRA1Numeric;
            if (PrimaryLanguage == (int)IDRSNET.Language.lngOCRA1Alphanum)
                TextType = IdrsZone.TextTypeEx.OCRA1Alphanum;
            if (PrimaryLanguage == (int)IDRSNET.Language.lngOCRA1Eurobank)
                TextType = IdrsZone.TextTypeEx.OCRA1Eurobank;
            }
        }
    }

namespace IPSxCore
    {
    /// <summary>
    /// Informations sur une zone Pending.
    /// </summary>
    public struct PendingZone
        {
        /// <summary>
        /// Zone en cours de lecture.
        /// </summary>
        public Zone Zone { get;  }

        /// <summary>
        /// Objet signalant la fin de lecture de zone.
        /// </summary>
        public EventWaitHandle Ready { get; }

        /// <summary>
        /// Initialise un PendingZone.
        /// </summary>
        /// <param name="zone"></param>
        /// <param name="ready"></param>
        public PendingZone(Zone zone, EventWaitHandle ready = null)
            {
            this.Zone = zone;
            this.Ready = ready;
            }

        /// <summary>
        /// Rafraîchit le statut de la zone après interruption et signale la fin.
        /// </summary>
        public void SetAborted()
            {
            // The status is refreshed before the handle is set, so a thread waiting on Ready sees
            // the refreshed status; with no handle, only the refresh happens.
            this.Zone.RefreshStatus();
            Ready?.Set();
            }
        /// <summary>
        /// Met à jour le statut de la zone à partir de la page lue et signale la fin.
        /// </summary>
        /// <param name="page"></param>
        public void SetReaded(CPage page)
            {
            // Same order as SetAborted, except that the status is computed from the page that was
            // read.
            this.Zone.RefreshStatusDuringRead(page);
            Ready?.Set();
            }
        }
    }
