using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// How the objects of a type are versioned and where their content may be stored.
    /// </summary>
    [System.Serializable]
    public class MDCObjectTypeVersionOptions : IMessage
    {
        public static readonly string LANGUAGEMODE_OPTIONAL = "OPTIONAL";
        public static readonly string NUMBEREVOLUTION_TREE = "TREE";
        public static readonly string TRANSLATIONEVOLUTION_NONE = "NONE";
        public static readonly string REPLACEMENT_NONE = "NONE";

        [JsonProperty(PropertyName = "allowsInternalStorage")]
        public bool AllowsInternalStorage;

        [JsonProperty(PropertyName = "allowsExternalStorage")]
        public bool AllowsExternalStorage;

        [JsonProperty(PropertyName = "allowsHyperlink")]
        public bool AllowsHyperlink;

        /// <summary>
        /// One of the LANGUAGEMODE_ values.
        /// </summary>
        [JsonProperty(PropertyName = "languageMode")]
        public string LanguageMode;

        /// <summary>
        /// One of the NUMBEREVOLUTION_ values.
        /// </summary>
        [JsonProperty(PropertyName = "numberEvolution")]
        public string NumberEvolution;

        /// <summary>
        /// One of the TRANSLATIONEVOLUTION_ values.
        /// </summary>
        [JsonProperty(PropertyName = "translationEvolution")]
        public string TranslationEvolution;

        /// <summary>
        /// One of the REPLACEMENT_ values.
        /// </summary>
        [JsonProperty(PropertyName = "replacement")]
        public string Replacement;

        #region Constructor
        public MDCObjectTypeVersionOptions()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectTypeVersionOptions(MDCObjectTypeVersionOptions toCopy)
        {
            AllowsInternalStorage = toCopy.AllowsInternalStorage;
            AllowsExternalStorage = toCopy.AllowsExternalStorage;
            AllowsHyperlink = toCopy.AllowsHyperlink;
            LanguageMode = toCopy.LanguageMode;
            NumberEvolution = toCopy.NumberEvolution;
            TranslationEvolution = toCopy.TranslationEvolution;
            Replacement = toCopy.Replacement;
        }

        public virtual void Initialize()
        {
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
        }
        #endregion
    }
}
