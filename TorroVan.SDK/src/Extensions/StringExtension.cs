namespace TorroVan.SDK.Extensions
{
	/// <summary>
	/// Helpers on strings.
	/// </summary>
	public static class StringExtension
	{
		/// <summary>
		/// The MIME type of a file extension (".pdf"), or null when it is not known.
		/// </summary>
		public static string GetMimeTypeFromFileExtention(string extension)
		{
			string mimeType = System.Web.MimeMapping.GetMimeMapping("file" + extension);
			return mimeType == "application/octet-stream" ? null : mimeType;
		}
	}
}
