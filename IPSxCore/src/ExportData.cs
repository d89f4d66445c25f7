/*
 * Logs an export activity for a single node under the Export category.
 */
namespace IPSxCore
{
    public sealed class ExportData : NodeLogData
    {
        public ExportData(ActivityId activityId, Node node) : base(ActivityCategory.Export, activityId, node) { }
    }
}
