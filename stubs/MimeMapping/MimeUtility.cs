// Stand-in for the MimeMapping library's MimeUtility (MIME type from a file name), which is not
// served here: it hands the lookup to the framework's System.Web.MimeMapping.
namespace MimeMapping
{
    public static class MimeUtility
    {
        public static string GetMimeMapping(string file)
        {
            return System.Web.MimeMapping.GetMimeMapping(file);
        }
    }
}
