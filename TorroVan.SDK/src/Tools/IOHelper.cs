using System.IO;
using System.Linq;

namespace TorroVan.SDK.Tools
{
    /// <summary>
    /// File path helpers.
    /// </summary>
    public static class IOHelper
    {
        private const int MaxPathLength = 259;

        /// <summary>
        /// The path with the characters a file name may not hold taken out of its file name, and
        /// the file name shortened (extension kept) when the path is longer than Windows allows.
        /// </summary>
        public static string GetLegalFilePath(string path)
        {
            string directory = Path.GetDirectoryName(path) ?? string.Empty;
            string fileName = new string(Path.GetFileName(path).Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray());
            string result = Path.Combine(directory, fileName);
            if (result.Length > MaxPathLength) {
                string extension = Path.GetExtension(fileName);
                string name = Path.GetFileNameWithoutExtension(fileName);
                int keep = name.Length - (result.Length - MaxPathLength);
                if (keep > 0) {
                    result = Path.Combine(directory, name.Substring(0, keep) + extension);
                }
            }
            return result;
        }
    }
}
