/*
 * Lazily creates one shared page-recognition reader from the Idrs instance and releases it through
 * Dispose.
 */
using IDRSNET;
using System;

namespace IPSxCore
{
    public class AutorotateReader : IDisposable
    {
        private static AutorotateReader _instance;

        internal AutorotateReader() => Reader = new CPageRecognition(Idrs.Instance);

        public static AutorotateReader Instance => _instance = _instance ?? new AutorotateReader();

        public CPageRecognition Reader { get; private set; }

        public void Dispose()
        {
            // Repeated calls do nothing; after disposal the cached instance keeps a null Reader.
            if (Reader == null) return;
            Reader.Dispose();
            Reader = null;
        }
    }
}
