/*
 * Logs a script event for a node, with category and activity both converted from that event.
 */
using IPSx.Api;

namespace IPSxCore
{
    public sealed class NodeEventData : NodeLogData
    {
        public NodeEventData(ScriptEvent scriptEvent, Node node) : base(Reporting.ConvertToCategory(scriptEvent), Reporting.ConvertToActivity(scriptEvent), node) { }
    }
}
