using System;
using TorroVan.Messages;
using System.IO;
using TorroVan.SDK.Extensions;
using TorroVan.Types;

namespace TorroVan.SDK.Tools
{
    [Obsolete("This class is obsolete. Use TorroVan.Tools.BinaryContentHelper from API instead.")]
    /// <summary>
    /// Helper class for creating Binary Contents.
    /// </summary>
    public sealed class BinaryContentHelper
    {
        /// <summary>
        /// Create a Binary Content object from a file stored in the File System.
        /// </summary>
        /// <param name="filepath">File path</param>
        /// <param name="fileName">File name</param>
        /// <returns>Binary Content creation data ready to use for DCO Creation.</returns>
        public static MBinaryContentCreateData BuildBinaryContent(string filepath, string fileName)
        {
            // Builds content for internal storage with a SHA-256 check. The MIME type comes from
            // the lower-cased extension of fileName, not filepath. A null fileName throws at
            // ToLower because Path.GetExtension returns null for null input.
            MBinaryContentCreateData binaryContentCreateData = new MBinaryContentCreateData();
            binaryContentCreateData.BaseInfo = new MBinaryContentBaseInfo();
            binaryContentCreateData.BaseInfo.OriginalFileName = fileName;
            binaryContentCreateData.BaseInfo.MimeType = StringExtension.GetMimeTypeFromFileExtention(Path.GetExtension(fileName).ToLower());
            binaryContentCreateData.CheckData = new MBinaryContentCheckData();
            binaryContentCreateData.CheckData.Algorithm = MBinaryContentCheckData.ALGORITHM_SHA256;
            binaryContentCreateData.Storage = MBinaryContentCreateData.STORAGE_INTERNAL;
            binaryContentCreateData.DataAsRawBinary = new BinaryData();
            // The bytes are read from filepath while fileName names the content, so the two may
            // differ.
            binaryContentCreateData.DataAsRawBinary.SetFromFile(filepath, false, fileName);
            binaryContentCreateData.DataAsRawBinary.OriginalFileName = fileName;
            return binaryContentCreateData;
        }
    }
}
