// Stand-in for the outside localisation library "WPFLocalizeExtension": the XAML markup extension
// {lex:Loc Key} under the XAML namespace "http://wpflocalizeextension.codeplex.com". It gives the
// text Engine.LocalizeDictionary finds for the key.
using System;
using System.Windows.Markup;
using WPFLocalizeExtension.Engine;

[assembly: XmlnsDefinition("http://wpflocalizeextension.codeplex.com", "WPFLocalizeExtension.Extensions")]
[assembly: XmlnsPrefix("http://wpflocalizeextension.codeplex.com", "lex")]

namespace WPFLocalizeExtension.Extensions
{
    [MarkupExtensionReturnType(typeof(string))]
    public class LocExtension : MarkupExtension
    {
        public LocExtension() { }
        public LocExtension(string key) { Key = key; }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return LocalizeDictionary.GetString(Key);
        }
    }
}
