/*
 * Base for image operation entries, fixing the category to ImageProcessing for one image.
 */
namespace IPSxCore
{
    public abstract class ImageOperationData : NodeLogData
    {
        protected ImageOperationData(ActivityId? activityId, Node image) : base(ActivityCategory.ImageProcessing, activityId, image) { }
    }
}
