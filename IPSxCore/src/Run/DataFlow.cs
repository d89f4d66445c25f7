using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace IPSxCore
{
    /// <summary>
    /// A flow nested in another flow, or built by the project: a ScanFlow that other flows run
    /// as one step (StreamExecution begins, runs, aborts and ends it with their stream).
    /// </summary>
    public class DataFlow : ScanFlow
    {
        /// <summary>
        /// Names of the flow categories of a project, by their index.
        /// </summary>
        private static readonly string[] Categories = { "Scanning", "Exportation", "PostScanning" };

        public DataFlow(string name, Guid guid) : base(name, guid)
        {
        }

        public DataFlow(string name = "", bool tracing = false, LogLevel logLevel = LogLevel.Debug) : base(name, tracing, logLevel)
        {
        }

        public DataFlow(string name, string expression) : base(name, expression)
        {
        }

        /// <summary>
        /// Index of a flow category by its name (-1 when unknown).
        /// </summary>
        public static int GetCategory(string name) =>
            Array.FindIndex(Categories, c => string.Equals(c, name, StringComparison.InvariantCultureIgnoreCase));

        public void AddDataFlow(DataFlow flow) => AddScanFlow(flow);

        /// <summary>
        /// One pass of the nested flow on the page of the stream that runs it (StreamExecution),
        /// and only when the flow's condition holds (an empty condition always does); the flow
        /// that holds it drives the passes.
        /// </summary>
        public new void Run(StreamContext otherContext)
        {
            if (Context == null || Condition != null && !(bool)Condition.Evaluate(otherContext.Global.Variables, false))
                return;
            Context.CopyImage(otherContext);
            RunOnce();
        }

        /// <summary>
        /// Path of the document the running flow is on, and the index of its current page.
        /// </summary>
        public string GetDocumentPath() => Context?.DocumentPath;

        public int GetPage() => Context?.PageIndex ?? 0;

        /// <summary>
        /// Puts other settings in the place of one of the flow's plug-ins, nested flows included.
        /// </summary>
        public bool Replace(Settings oldSettings, Settings newSettings)
        {
            // Children is the flow's own list of plug-ins.
            var children = (ObservableCollection<Settings>)Children;
            var index = children.IndexOf(oldSettings);
            if (index >= 0)
            {
                children[index] = newSettings;
                return true;
            }
            foreach (var child in EnumerateChildren().OfType<DataFlow>())
                if (child.Replace(oldSettings, newSettings))
                    return true;
            return false;
        }
    }

    /// <summary>
    /// The flows of one category of a project.
    /// </summary>
    public class DataFlowCollection : ObservableCollection<DataFlow>
    {
        public DataFlowCollection(int category)
        {
            Category = category;
        }

        public int Category { get; }
    }
}
