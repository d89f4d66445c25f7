namespace DraneTia
{
    using IPSxCore;

    public class EvaluateFieldsFactory : PluginFactory
    {
        public EvaluateFieldsFactory()
        {
            Instance = this;
            Description = new PluginDescription("Indexing", "EvaluateFields", "Evaluate fields", "Give the batch and document fields their values", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service)
        {
            return new EvaluateFields();
        }

        public override Settings CreateSettings()
        {
            return new EvaluateFieldsSettings();
        }
    }

    /// <summary>
    /// The step has no options of its own.
    /// </summary>
    public class EvaluateFieldsSettings : Settings
    {
        internal EvaluateFieldsSettings() : base(EvaluateFieldsFactory.Instance)
        {
        }
    }

    /// <summary>
    /// Evaluates the batch and document field formulas of the run into the variables
    /// "Batch.&lt;field&gt;" and "Document.&lt;field&gt;", for the steps that follow (the outputs).
    /// </summary>
    internal class EvaluateFields : Plugin
    {
        public override PluginFactory Factory => EvaluateFieldsFactory.Instance;

        public override IPluginContext Begin(Settings settings)
        {
            return new IPluginContext(settings);
        }

        public override void Run(IPluginContext context)
        {
            context.Stream.Global.EvaluateFields();
        }
    }
}
