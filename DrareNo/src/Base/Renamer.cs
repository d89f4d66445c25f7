using System.IO;

namespace DrareNo.Base
{
    /// <summary>
    /// Gives the names tried when an object of the same name exists: "Invoice.pdf" gives
    /// "Invoice_1.pdf", "Invoice_2.pdf"...
    /// </summary>
    public class Renamer
    {
        private readonly string _name;
        private readonly string _extension;
        private int _count;

        private Renamer(string name)
        {
            _extension = Path.GetExtension(name);
            _name = name.Substring(0, name.Length - _extension.Length);
        }

        public static Renamer Init(string name)
        {
            return new Renamer(name ?? "");
        }

        public string Next()
        {
            return $"{_name}_{++_count}{_extension}";
        }
    }
}
