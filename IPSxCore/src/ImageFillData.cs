/*
 * Logs a fill on one image under the image processing category.
 */
namespace IPSxCore
{
    public sealed class ImageFillData : ImageOperationData
    {
        public ImageFillData(Node image) : base(ActivityId.Fill, image) { }
    }
}
