/*
 * Base for summary entries with no node and a required activity.
 */
namespace IPSxCore
{
    public abstract class SummaryLogData : LogData
    {
        protected SummaryLogData(ActivityCategory activityCategory, ActivityId activityId) : base(activityCategory, activityId, null) { }
    }
}
