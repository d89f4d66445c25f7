/*
 * Defines a plugin that supplies its factory through the shared factory instance. Begin wraps the
 * given settings in a private context object, and the later Run, End, Abort and Free calls receive
 * that context back without acting on it.
 */
using IPSxCore;

namespace DraneTia
{
	internal class DataSourceDrareNo : Plugin
	{
		public override PluginFactory Factory
		{
			get { return DataSourceDrareNoFactory.Instance; }
		}

		public override IPluginContext Begin(Settings settings)
		{
			return new Context(settings);
		}

        private class Context : IPluginContext
        {
            public Context(Settings settings) : base(settings)
            {
            }
        }

        public override void Run(IPluginContext context)
		{
		}

		public override void End(IPluginContext context)
		{
		}

		public override void Abort(IPluginContext context)
		{
		}

		public override void Free(IPluginContext context)
		{
		}
	}
}
