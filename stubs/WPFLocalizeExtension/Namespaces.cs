// Stand-in for the outside localisation library "WPFLocalizeExtension": the namespaces
// WPFLocalizeExtension.Attached and WPFLocalizeExtension.Providers, which callers import but take
// no type from; each holds only a marker naming it.
namespace WPFLocalizeExtension.Attached
{
    public static class AttachedModule
    {
        public const string Name = "Attached";
    }
}

namespace WPFLocalizeExtension.Providers
{
    public static class ProvidersModule
    {
        public const string Name = "Providers";
    }
}
