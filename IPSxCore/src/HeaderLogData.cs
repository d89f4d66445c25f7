/*
 * Base for node-less header entries; the activity may be null.
 */
namespace IPSxCore
{
    public abstract class HeaderLogData : LogData
    {
        protected HeaderLogData(ActivityCategory activityCategory, ActivityId? activityId) : base(activityCategory, activityId, null) { }
    }
}
