/*
 * Links two flows through a static queue. The enqueue step runs its operation stack on each page
 * of the scan flow and queues the resulting image. The dequeue step, the input of the post-scan
 * flow, takes pages from the queue. Begin opens the queue, and End or Abort closes it; the
 * consumer gets null, and stops its stream, only once the queue is closed and empty. One queue
 * serves every instance in the process.
 */
using System.Collections.Concurrent;
using System.Threading;
using IPSxCore;

namespace DraneTia
{
    /// <summary>
    /// The pages the scan flow has processed, waiting for the post-scan flow.
    /// </summary>
    internal static class NodeQueue
    {
        /// <summary>
        /// A concurrent queue, because the scan flow can add while the post-scan flow takes.
        /// </summary>
        private static readonly ConcurrentQueue<Image> Images = new ConcurrentQueue<Image>();
        /// <summary>
        /// Starts true, so a Take before any Open returns null as soon as the queue is empty;
        /// volatile, so the polling loop sees Close.
        /// </summary>
        private static volatile bool _done = true;

        public static void Open()
        {
            _done = false;
        }

        public static void Add(Image image)
        {
            Images.Enqueue(image);
        }

        public static void Close()
        {
            _done = true;
        }

        /// <summary>
        /// Waits for the next page; null once the scan flow has ended and every page is taken.
        /// </summary>
        public static Image Take()
        {
            Image image;
            // Polls every 50 ms instead of blocking. Pages added before Close can still be taken,
            // because null is only returned once the queue is also empty.
            while (!Images.TryDequeue(out image))
            {
                if (_done && Images.IsEmpty)
                    return null;
                Thread.Sleep(50);
            }
            return image;
        }
    }

    public class EnqueueNodeToProcessFactory : PluginFactory
    {
        public EnqueueNodeToProcessFactory()
        {
            // Set here and read by the settings constructor, so the factory must exist before any
            // of its settings.
            Instance = this;
            Description = new PluginDescription("ImageProcessing", "EnqueueNodeToProcessFactory", "Enqueue node to process", "", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service)
        {
            return new EnqueueNodeToProcess();
        }

        public override Settings CreateSettings()
        {
            return new EnqueueNodeToProcessSettings();
        }
    }

    /// <summary>
    /// The image processing stack run in the scan flow, after which the page goes to the post-scan
    /// flow.
    /// </summary>
    public class EnqueueNodeToProcessSettings : OperationStackSettings
    {
        public EnqueueNodeToProcessSettings() : base(EnqueueNodeToProcessFactory.Instance)
        {
        }

        public override void Copy(Settings other)
        {
            // Accepts any OperationStackSettings. Stack and condition are cloned, so the copy can
            // be edited without changing the source.
            var stack = (OperationStackSettings)other;
            CopyBase(stack);
            Stack = (OperationStackBase)stack.Stack.Clone();
            Condition = (IPSxCore.Expression.BooleanExpression)stack.Condition.Clone();
            OverwriteOriginal = stack.OverwriteOriginal;
            StoreImage = stack.StoreImage;
        }

        public override object Clone()
        {
            var settings = new EnqueueNodeToProcessSettings();
            settings.Copy(this);
            return settings;
        }
    }

    internal class EnqueueNodeToProcess : OperationStack
    {
        public override PluginFactory Factory => EnqueueNodeToProcessFactory.Instance;

        public override IPluginContext Begin(Settings settings)
        {
            // Marks the scan flow as running, so Take keeps waiting on an empty queue instead of
            // returning null.
            NodeQueue.Open();
            return base.Begin(settings);
        }

        public override void Run(IPluginContext context)
        {
            // The stack runs first; afterwards the global image is queued only when it is not
            // null.
            base.Run(context);
            if (context.Stream.Global.Image != null)
                NodeQueue.Add(context.Stream.Global.Image);
        }

        public override void End(IPluginContext context)
        {
            // Both End and Abort close the queue, so the post-scan flow ends after the queued
            // pages even when scanning is aborted.
            NodeQueue.Close();
        }

        public override void Abort(IPluginContext context)
        {
            NodeQueue.Close();
        }
    }

    public class DequeueNodeProcessedFactory : PluginFactory
    {
        public DequeueNodeProcessedFactory()
        {
            Instance = this;
            Description = new PluginDescription("Input", "DequeueNodeProcessedFactory", "Dequeue processed node", "", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service)
        {
            return new DequeueNodeProcessed();
        }

        public override Settings CreateSettings()
        {
            return new DequeueNodeProcessedSettings();
        }
    }

    public class DequeueNodeProcessedSettings : Settings
    {
        public DequeueNodeProcessedSettings() : base(DequeueNodeProcessedFactory.Instance)
        {
        }

        public override object Clone()
        {
            var settings = new DequeueNodeProcessedSettings();
            settings.CopyBase(this);
            return settings;
        }
    }

    /// <summary>
    /// Input of the post-scan flow: each pass takes the next page the scan flow processed; the
    /// stream stops when the scan flow has ended and no page is left.
    /// </summary>
    internal class DequeueNodeProcessed : Plugin
    {
        public override PluginFactory Factory => DequeueNodeProcessedFactory.Instance;

        public override IPluginContext Begin(Settings settings)
        {
            return new IPluginContext(settings);
        }

        public override void Run(IPluginContext context)
        {
            // Waits until a page arrives, or until the scan flow has ended with the queue empty.
            var image = NodeQueue.Take();
            if (image == null)
            {
                // Null means no more pages: the stop status ends the post-scan stream.
                context.Stream.Status = StreamContext.StatusStop;
                return;
            }

            context.Stream.SetImage(image, true);
        }
    }
}
