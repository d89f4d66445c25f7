/*
 * Runs the Set variable step. Begin wraps the settings in a context, and each Run assigns one
 * entry of the stream's shared variable collection, which later steps can read.
 */
namespace DraneTia
{
    using IPSxCore;

    /// <summary>
    /// Stores the literal value (written "@value") or the expression's result in the variable.
    /// </summary>
    internal class SetVariable : Plugin
    {
        public override PluginFactory Factory
        {
            get
            {
                return SetVariableFactory.Instance;
            }
        }

        public override IPluginContext Begin(Settings settings)
        {
            return new Context(settings);
        }

        public override void Run(IPluginContext context)
        {
            ((Context)context).Assign();
        }

        private class Context : IPluginContext
        {
            public Context(Settings settings)
                : base(settings)
            {
            }

            public void Assign()
            {
                SetVariableSettings settings = (SetVariableSettings)Settings;
                // A step without a variable name leaves the variables unchanged.
                if (string.IsNullOrEmpty(settings.VariableName))
                {
                    return;
                }

                // A non-null Value is stored as is and the expression is not evaluated. Otherwise
                // the expression is evaluated against these same variables, so it can read the
                // entry's previous value.
                Stream.Global.Variables[settings.VariableName] = settings.Value ?? settings.Expression.Evaluate(Stream.Global.Variables, false);
            }
        }
    }
}
