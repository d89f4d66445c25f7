/*
 * Registers the Separation step and defines ValueKind, the pairs that map one value of the
 * separation variable to a document or batch type.
 */
namespace DraneTia
{
    using IPSxCore;

    public class SeparationFactory : PluginFactory
    {
        public SeparationFactory()
        {
            Instance = this;
            // This step is listed under Sorting, unlike the Indexing steps.
            Description = new PluginDescription("Sorting", "Separation", "Separation", "", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service)
        {
            return new Separation();
        }

        public override Settings CreateSettings()
        {
            return new SeparationSettings();
        }
    }

    /// <summary>
    /// A document or batch type chosen when the separation variable holds Value.
    /// </summary>
    public class ValueKind
    {
        public ValueKind(string value, string kind)
        {
            Value = value;
            Kind = kind;
        }

        /// <summary>
        /// Both properties have public setters, so a pair can be edited in place after it is
        /// created.
        /// </summary>
        public string Value { get; set; }

        public string Kind { get; set; }
    }
}
