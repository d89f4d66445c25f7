using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Net.Http;

namespace IPSxCore
{
    /// <summary>
    /// Informations sur un blob.
    /// </summary>
    public class Blob
    {
        /// <summary>
        /// Indice de confiance de la reconnaissance.
        /// </summary>
        public int Confidence { get; set; }

        /// <summary>
        /// Haut du rectangle englobant du text dans l'image source.
        /// </summary>
        public int Top { get; set; }

        /// <summary>
        /// Gauche du rectangle englobant du text dans l'image source.
        /// </summary>
        public int Left { get; set; }

        /// <summary>
        /// Droite du rectangle englobant du text dans l'image source.
        /// </summary>
        public int Right { get; set; }

        /// <summary>
        /// Bas du rectangle englobant du text dans l'image source.
        /// </summary>
        public int Bottom { get; set; }

        /// <summary>
        /// Taille de la police appliquée au text dans la zone originale (utile pour la génération du PDF généré à partir de l'original).
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// Vrai si la police fait partie des éléments trouvés dans la zone originale.
        /// </summary>
        public bool Bold { get; set; }

        /// <summary>
        /// Vrai si la police fait partie des éléments trouvés dans la zone originale.
        /// </summary>
        public bool Italic { get; set; }

        /// <summary>
        /// Vrai si la police fait partie des éléments trouvés dans la zone originale.
        /// </summary>
        public bool Subscript { get; set; }

        /// <summary>
        /// Vrai si la police fait partie des éléments trouvés dans la zone originale.
        /// </summary>
        public bool Supscript { get; set; }

        /// <summary>
        /// Vrai si la police fait partie des éléments trouvés dans la zone originale.
        /// </summary>
        public bool Underlined { get; set; }

        /// <summary>
        /// Couleur de fond 'HHHHHH' HexRGB.
        /// </summary>
        public string Background { get; set; }

        /// <summary>
        /// Couleur des lettrres dans la zone originale 'HHHHHH' HexRGB.
        /// </summary>
        public string Foreground { get; set; }

        /// <summary>
        /// Sens de lecture du text.
        /// </summary>
        public string TextDirection { get; set; }

        /// <summary>
        /// Type du blob.<br/>
        /// Text | Line | Image | Table.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Nom de la police.
        /// </summary>
        public string Font { get; set; }

        /// <summary>
        /// Valeur de la propriété si c'est du text.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Initialisation des valeurs par défaut<br/>
        /// Entiers -1 (confiance 100)<br/>
        /// Chaînes vides
        /// </summary>
        public Blob()
        {
            // Confidence starts at 100 rather than the -1 used for the other integers, so a blob
            // that is never scored reads as fully certain.
            this.Confidence = 100;
            // The four edges start at -1, which is outside any image coordinate, so consumers can
            // tell a blob that has no bounding rectangle.
            this.Top = -1;
            this.Left = -1;
            this.Right = -1;
            this.Bottom = -1;
            // A font size of -1 means the size is unknown; it is never a real size.
            this.FontSize = -1;
            this.Bold = false;
            this.Italic = false;
            this.Subscript = false;
            this.Supscript = false;
            this.Underlined = false;
            // The colours start as empty strings rather than a 'HHHHHH' value, so an empty string
            // means the colour was not captured.
            this.Background = "";
            this.Foreground = "";
            // A new blob is text read left to right unless the reader overrides these fields.
            this.TextDirection = "LeftToRight";
            this.Type = "Text";
            this.Font = "";
            // Value and Font start empty, never null, so callers can use them as strings without a
            // null check.
            this.Value = "";
        }
    }
}
