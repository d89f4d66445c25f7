/*
 * Crops the stream's image to the rectangle left inside the four CropSettings margins and makes
 * the extracted area the stream's new image.
 */
using IDRSNET;
using IPSxCore;

namespace DraneTia
{
    /// <summary>
    /// Image operation of the stack: cuts the margins given by CropSettings off the stream's image.
    /// </summary>
    internal class Crop : Plugin
    {
        public override PluginFactory Factory => CropFactory.Instance;

        public override IPluginContext Begin(Settings settings)
        {
            return new IPluginContext(settings);
        }

        public override void Run(IPluginContext context)
        {
            var settings = (CropSettings)context.Settings;
            var source = context.Stream.IdrsImage;
            // A stream without an image passes through unchanged.
            if (source == null)
            {
                return;
            }

            // Example: an image 1000 wide and 800 high with margins of 10 on every side gives top
            // 10, left 10, bottom 790, right 990.
            var rect = new CIDRSRect(settings.Top, settings.Left, (int)source.Height - settings.Bottom, (int)source.Width - settings.Right);
            using (var operation = new CImageOperationUtils(Idrs.Instance))
            {
                var target = new CImage(Idrs.Instance);
                operation.ExtractArea(target, rect, source);
                // The new image takes the source's resolution, so the output keeps its dots per
                // inch.
                target.Resolution = source.Resolution;
                context.Stream.IdrsImage = target;
            }
        }
    }
}
