/*
 * Logs a crop on one image under the image processing category.
 */
namespace IPSxCore
{
    public sealed class ImageCropData : ImageOperationData
    {
        public ImageCropData(Node image) : base(ActivityId.Crop, image) { }
    }
}
