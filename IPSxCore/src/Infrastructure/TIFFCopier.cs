/*
 * Copies the current page of one TIFF into another without decoding its pixels. Copy first refuses
 * old-style JPEG, then carries a fixed list of tags from input to output and lets the public
 * override fields replace some of them. It then sets the tile or strip layout, copies each
 * compressed block byte for byte, and finally writes the output directory. The input must already
 * be on the page to read and the output on the page to fill. Copy stops with false at the first
 * block that cannot be read or written.
 */
using BitMiracle.LibTiff.Classic;

namespace IPSxCore
{
    /// <summary>
    /// Copies the current directory (page) of one TIFF into another without decoding it: the
    /// tags are copied, then the strips or tiles as stored. The m_* settings override the
    /// source's (UNKNOWN, -1 or 0 keep the source value). Copy returns false for what cannot be
    /// copied raw (old-style JPEG, missing strip data).
    /// </summary>
    internal class TIFFCopier
    {
        /// <summary>
        /// Each override has a value that keeps the source's setting: UNKNOWN for the enums, -1 for
        /// predictor and tile sizes, and 0 for fill order and rows per strip (rowsPerStrip counts
        /// only above 0).
        /// </summary>
        public PlanarConfig m_config = PlanarConfig.UNKNOWN;
        public int m_predictor = -1;
        public int m_fillorder;
        public int m_tilewidth = -1;
        public int m_tilelength = -1;
        public int rowsPerStrip;
        public Group3Opt m_g3opts = Group3Opt.UNKNOWN;

        /// <summary>
        /// A tag is copied only when the input has it; absent tags are left unset on the output.
        /// </summary>
        private static readonly TiffTag[] CopiedTags =
        {
            TiffTag.IMAGEWIDTH, TiffTag.IMAGELENGTH, TiffTag.BITSPERSAMPLE, TiffTag.SAMPLESPERPIXEL,
            TiffTag.COMPRESSION, TiffTag.PHOTOMETRIC, TiffTag.FILLORDER, TiffTag.ORIENTATION,
            TiffTag.PLANARCONFIG, TiffTag.XRESOLUTION, TiffTag.YRESOLUTION, TiffTag.RESOLUTIONUNIT,
            TiffTag.PREDICTOR, TiffTag.GROUP3OPTIONS, TiffTag.GROUP4OPTIONS, TiffTag.EXTRASAMPLES,
            TiffTag.SAMPLEFORMAT, TiffTag.JPEGTABLES, TiffTag.YCBCRSUBSAMPLING, TiffTag.SOFTWARE,
            TiffTag.DATETIME, TiffTag.ARTIST, TiffTag.DOCUMENTNAME, TiffTag.IMAGEDESCRIPTION,
        };

        public bool Copy(Tiff input, Tiff output)
        {
            var compression = input.GetField(TiffTag.COMPRESSION);
            // The check runs before any tag is written, so an old-style JPEG page leaves the
            // output untouched.
            if (compression != null && (Compression)compression[0].ToInt() == Compression.OJPEG)
                return false;

            bool tiled = input.IsTiled();
            foreach (var tag in CopiedTags)
            {
                var value = input.GetField(tag);
                if (value == null) continue;
                // Shorts are written as shorts, the array tags as all of their values, and every
                // other tag as its first value.
                if (tag == TiffTag.BITSPERSAMPLE || tag == TiffTag.SAMPLESPERPIXEL || tag == TiffTag.COMPRESSION
                    || tag == TiffTag.PHOTOMETRIC || tag == TiffTag.RESOLUTIONUNIT || tag == TiffTag.ORIENTATION)
                    output.SetField(tag, value[0].ToShort());
                else if (tag == TiffTag.JPEGTABLES || tag == TiffTag.EXTRASAMPLES || tag == TiffTag.YCBCRSUBSAMPLING)
                    output.SetField(tag, System.Array.ConvertAll(value, v => v.Value));
                else
                    output.SetField(tag, value[0].Value);
            }

            // The overrides come after the tag loop so that they replace the values just copied
            // from the source.
            if (m_config != PlanarConfig.UNKNOWN) output.SetField(TiffTag.PLANARCONFIG, m_config);
            if (m_predictor != -1) output.SetField(TiffTag.PREDICTOR, m_predictor);
            if (m_fillorder != 0) output.SetField(TiffTag.FILLORDER, m_fillorder);
            if (m_g3opts != Group3Opt.UNKNOWN) output.SetField(TiffTag.GROUP3OPTIONS, m_g3opts);

            if (tiled)
            {
                output.SetField(TiffTag.TILEWIDTH, m_tilewidth != -1 ? m_tilewidth : input.GetField(TiffTag.TILEWIDTH)[0].ToInt());
                output.SetField(TiffTag.TILELENGTH, m_tilelength != -1 ? m_tilelength : input.GetField(TiffTag.TILELENGTH)[0].ToInt());
                int tiles = input.NumberOfTiles();
                for (int t = 0; t < tiles; t++)
                {
                    long size = input.RawTileSize(t);
                    // An empty tile ends the copy with false; tiles already written stay written,
                    // but no directory is written.
                    if (size <= 0) return false;
                    var buffer = new byte[size];
                    // The count actually read, not the size asked for, is what gets written.
                    int read = input.ReadRawTile(t, buffer, 0, (int)size);
                    if (read < 0 || output.WriteRawTile(t, buffer, read) < 0) return false;
                }
            }
            else
            {
                var rows = input.GetField(TiffTag.ROWSPERSTRIP);
                // Rows per strip is the override when above 0, else the source's tag, else the
                // image height; a 3300-row page without the tag becomes a single strip of 3300
                // rows.
                output.SetField(TiffTag.ROWSPERSTRIP, rowsPerStrip > 0 ? rowsPerStrip : rows != null ? rows[0].ToInt() : input.GetField(TiffTag.IMAGELENGTH)[0].ToInt());
                int strips = input.NumberOfStrips();
                for (int s = 0; s < strips; s++)
                {
                    long size = input.RawStripSize(s);
                    if (size <= 0) return false;
                    var buffer = new byte[size];
                    int read = input.ReadRawStrip(s, buffer, 0, (int)size);
                    if (read < 0 || output.WriteRawStrip(s, buffer, read) < 0) return false;
                }
            }
            // The result of WriteDirectory becomes Copy's result, so success means the page's
            // directory was written.
            return output.WriteDirectory();
        }
    }
}
