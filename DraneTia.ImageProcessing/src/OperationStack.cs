/*
 * Applies a configured stack of image operations to the current stream. IsExecuted and Run both
 * read OperationStackSettings from the context, and an empty condition counts as true. Run takes
 * one of two paths. When the image is not stored and this is not an export without overwrite, the
 * stack is applied to the stream's IdrsImage and the result replaces it. Otherwise the
 * auto-learning page summary may be updated, and the stack is applied to the stream through its
 * other overload.
 */
using System;
using IDRSNET;
using IPSxCore;

namespace DraneTia
{
    internal class OperationStack : Plugin
    {
        /// <summary>
        /// Reads the factory's static Instance, which stays null until an OperationStackFactory has
        /// been constructed.
        /// </summary>
        public override PluginFactory Factory => OperationStackFactory.Instance;

        /// <summary>
        /// Holds nothing beyond the settings passed to Begin.
        /// </summary>
        private class Context : IPluginContext
        {
            public Context(Settings settings) : base(settings)
            {

            }
        }

        public override IPluginContext Begin(Settings settings)
        {
            return new Context(settings);
        }

        public override bool IsExecuted(IPluginContext context)
        {
            var settings = context?.Settings as OperationStackSettings;
            if (settings == null)
            {
                return false;
            }

            // An empty expression means run. Otherwise the condition is evaluated against the
            // global variables and the result is cast to bool.
            return String.IsNullOrEmpty(settings.Condition.Expression) || (bool)settings.Condition.Evaluate(context.Stream.Global.Variables);
        }

        public override void Run(IPluginContext context)
        {
            if (context.Stream.Global.Image == null)
            { 
                return;
            }

            var settings = context.Settings as OperationStackSettings;
            if (settings == null)
            {
                return;
            }

            // True while exporting and not overwriting the original. It is always false when
            // GlobalContext.Instance is null.
            bool onlyIDRS15 = GlobalContext.Instance != null && GlobalContext.Instance.IsExporting && !settings.OverwriteOriginal;

            // True only when a global context exists and neither scanning nor exporting is in
            // progress. In that state the condition check below is skipped.
            bool isNoRunning = GlobalContext.Instance != null && !GlobalContext.Instance.IsScanning && !GlobalContext.Instance.IsExporting;

            // This check runs only while scanning or exporting, or when there is no global
            // context. Evaluate is called with an extra false argument here, unlike in IsExecuted.
            if (!String.IsNullOrEmpty(settings.Condition.Expression) && !isNoRunning && !(bool)settings.Condition.Evaluate(context.Stream.Global.Variables, false))
            { 
                return;
            }

            // -> Preview or Idrs only
            if (!settings.StoreImage && !onlyIDRS15)
            {
                var timer = Log.Start("ImageProcessing");
                var idrsImg = settings.Stack.ApplyStack(context, context.Stream.IdrsImage, true);
                Log.Stop(timer);
                // is it a preview or the real idrsImg
                if (context.Stream.HasIdrsImage)
                {
                    // The old image is disposed only when the stack returned a different object,
                    // so an image that the stack hands back unchanged is kept alive.
                    if (context.Stream.IdrsImage != null && context.Stream.IdrsImage != idrsImg)
                    {
                        context.Stream.IdrsImage.Dispose();
                    }
                    context.Stream.IdrsImage = idrsImg;
                }
                else
                {
                    context.Stream.IdrsImage = idrsImg;
                }
            }
            else
            {
                if (settings.AutoLearning)
                {
                    // ImageIndex is turned into a zero-based page index. For example, ImageIndex 3
                    // maps to Pages[2], and an ImageIndex of 0 or less returns without applying
                    // the stack.
                    var index = context.Stream.ImageIndex - 1;
                    if (index < 0)
                    {
                        return;
                    }
                    Summary.PageSummary page;
                    // When the index is past the end, for example Count 2 and index 2, a single
                    // new page is appended at the end.
                    if (index > context.Stream.Global.Summary.Pages.Count - 1)
                    {
                        page = new Summary.PageSummary();
                        context.Stream.Global.Summary.Pages.Add(page);
                    }
                    else
                    {
                        page = context.Stream.Global.Summary.Pages[index];
                    }
                    // Any depth other than 1 bit per pixel is recorded as colour.
                    page.IsColor = context.Stream.IdrsImage.BitsPerPixel != 1;
                }
                settings.Stack.ApplyStack(context, onlyIDRS15);
            }
        }
    }
}
