/*
 * Logs any image processing activity chosen by the caller for one image.
 */
namespace IPSxCore
{
    public sealed class ImageProcessingData : ImageOperationData
    {
        public ImageProcessingData(Node image, ActivityId activityId) : base(activityId, image) { }
    }
}
