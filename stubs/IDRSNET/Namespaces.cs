// Stand-in for the outside OCR/imaging SDK "IDRSNET": the sub-namespaces IDRSNET.Page and
// IDRSNET.Forms, which callers import. The page and forms types this stand-in has all live in
// IDRSNET itself; each namespace holds only a marker naming its module.
namespace IDRSNET.Page
{
    public static class PageModule
    {
        public const string Name = "Page";
    }
}

namespace IDRSNET.Forms
{
    public static class FormsModule
    {
        public const string Name = "Forms";
    }
}
