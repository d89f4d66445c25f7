using System.Linq;
using IPSxCore;
using Xunit;

namespace DraneTia.Tests
{
    public class ImageOperationTests
    {
        // The designer (IPSxDesigner AddImageOperationControl) and the project generation (SydaDor) add these to
        // the image stack by name; the stack takes the settings of the factory of that name
        // (PluginManager.GetFactory), else logs "Missing image operation" and drops the choice.
        // The factories are registered as PluginManager.Load does with the plug-in DLL (the
        // plug-ins and settings themselves need WPF types, which Mono lacks).
        [Fact]
        public void EachOperationTheStackAddsByNameHasItsFactory()
        {
            var factories = new PluginFactory[]
            {
                new ContrastBrightnessFactory(), new NegativeFactory(), new GreyscaleFactory(), new ColorDropFactory(),
                new AutoRotateFactory(), new DeskewFactory(), new DespeckleFactory(), new BlackBorderRemovalFactory(),
                new PunchHoleRemovalFactory(), new DitherRemovalFactory(), new DownscaleFactory(), new PerspectiveFactory(),
            };
            foreach (var factory in factories)
                PluginManager.AddFactory(factory, null);

            var names = new[] { "ContrastBrightness", "Negative", "Greyscale", "ColorDrop", "AutoRotate", "Deskew", "Despeckle",
                "BlackBorderRemoval", "PunchHoleRemoval", "DitherRemoval", "Downscale", "Perspective" };

            Assert.Equal(factories, names.Select(PluginManager.GetFactory));
        }
    }
}
