/*
 * Builds a log entry whose category and activity are both converted from one script event.
 */
using IPSx.Api;

namespace IPSxCore
{
    public sealed class EventData : LogData
    {
        public EventData(ScriptEvent scriptEvent) : base(Reporting.ConvertToCategory(scriptEvent), Reporting.ConvertToActivity(scriptEvent), null) { }
    }
}
