using System;
using System.IO;
using IPSxCore;

namespace SydaDor
{
    /// <summary>
    /// The link to the invoice extraction engine (FS Xtract), whose data folder the setup helper
    /// unpacks under the shared data folder: discard signals of deleted batches, its logs, the
    /// validation of an invoice batch and its licence, which follows the product's invoice licence.
    /// </summary>
    public class XtractFS
    {
        private static XtractFS _instance;

        public static XtractFS Instance => _instance ?? (_instance = new XtractFS());

        /// <summary>The engine's data folder.</summary>
        public string DataPath => Path.Combine(SystemVariables.GetSharedDataDir(), "FSXtract");

        public string LogsXFSPath => Path.Combine(DataPath, "Logs");

        private string DiscardedPath => Path.Combine(DataPath, "Discarded");

        private string JobsPath => Path.Combine(DataPath, "Jobs");

        /// <summary>Tells the engine that the batch was deleted, so it drops its job.</summary>
        public void DropDiscardSignal(Guid batchId)
        {
            FileIO.Touch(Path.Combine(DiscardedPath, batchId + ".discard"));
        }

        /// <summary>Removes the engine's jobs of the batches signalled as discarded, then the signals.</summary>
        public void CleanUpDiscardedBatches()
        {
            if (!Directory.Exists(DiscardedPath))
                return;
            foreach (var signal in Directory.GetFiles(DiscardedPath, "*.discard"))
            {
                var job = Path.Combine(JobsPath, Path.GetFileNameWithoutExtension(signal));
                if (Directory.Exists(job) && !FileIO.TryDeleteDirectory(job, "*.*"))
                    continue;
                FileIO.TryDelete(signal);
            }
        }

        /// <summary>
        /// Whether the engine may be licensed: only with the product's invoice licence (the
        /// engine's own licence is the engine's business).
        /// </summary>
        public bool GenerateLicense()
        {
            return Feature.HasAnyInvoice();
        }

        /// <summary>
        /// Hands the batch to the engine's validation: its export goes into the engine's job folder
        /// and the batch waits for the engine. Error (with a resource key as reason) without an
        /// invoice licence or without the engine.
        /// </summary>
        public ActivityStatus Validate(Node batch, out string reason)
        {
            reason = string.Empty;
            if (!Feature.HasAnyInvoice())
            {
                reason = "NoValidLicense";
                return ActivityStatus.Error;
            }
            if (!Directory.Exists(DataPath))
            {
                reason = "XtractFSNotInstalled";
                return ActivityStatus.Error;
            }
            var job = Path.Combine(JobsPath, batch.Id.ToString());
            Storage.Export(batch, Path.Combine(job, "batch"), true);
            return ActivityStatus.Waiting;
        }
    }
}
