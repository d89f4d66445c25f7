using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace IPSxCore
{
    /// <summary>
    /// Reads the values of zones in the background for the zone editors: one read at a time per
    /// zone, the result set back on the caller's dispatcher.
    /// </summary>
    public class PageReader
    {
        private int _pending;

        /// <summary>Analyse a page's layout as soon as it is shown.</summary>
        public static bool AutoAnalyzeImage { get; set; } = true;

        /// <summary>Read every zone of a page as soon as it is shown.</summary>
        public static bool AutoReadZonesImage { get; set; } = true;

        public static PageReader Instance { get; } = new PageReader();

        /// <summary>True while a read started by UpdateAsync has not finished.</summary>
        public bool HasPending => Volatile.Read(ref _pending) > 0;

        /// <summary>Resolution (dpi) of the page the last zone read belongs to; 0 before any read.</summary>
        public double Resolution { get; private set; }

        /// <summary>
        /// Reads zone's value on a worker thread and sets it on dispatcher. A zone already being
        /// read is left alone unless force is set.
        /// </summary>
        public Task UpdateAsync(Zone zone, Dispatcher dispatcher, bool force)
        {
            if (zone == null || (zone.IsReading && !force))
                return Task.CompletedTask;
            if ((zone.Parent as ZoneCollection)?.FileResolution > 0)
                Resolution = ((ZoneCollection)zone.Parent).FileResolution;
            zone.IsReading = true;
            Interlocked.Increment(ref _pending);
            var variables = new VariableCollection(GlobalContext.Instance.Variables);
            return Task.Run(() =>
            {
                string value = null;
                try
                {
                    value = zone.GetValue(variables);
                }
                catch (Exception e)
                {
                    Log.TraceException(e, "PageReader");
                }
                Action done = () =>
                {
                    zone.Value = value;
                    zone.IsReading = false;
                };
                if (dispatcher != null && !dispatcher.CheckAccess()) dispatcher.Invoke(done);
                else done();
                Interlocked.Decrement(ref _pending);
            });
        }
    }
}
