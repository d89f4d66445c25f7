/*
 * Wraps a bounded, thread-safe collection of output pages as a page queue. Producers call AddPage,
 * which blocks while the queue is full, and Close to mark the end of input. A consumer calls
 * PopFront, which waits for a page and counts each page it takes. The constructor's size limit
 * must be at least 1, since BlockingCollection rejects a capacity of zero.
 */
using IDRSNET;
using System.Collections.Concurrent;

namespace DraneTia.Output.Document
{
    public class OutputDocumentPageBlockingQueue :
        IPageQueue
    {
        public delegate void CallbackInt(int val);

        private BlockingCollection<CDocumentOutputPage> _collection;

        private int _indexPopped { get; set; }
        public CDocumentOutputPage PopFront()
        {
            CDocumentOutputPage page;
            // The 30000 ms timeout also ends the wait early once Close has been called and the
            // queue is empty; either case yields null rather than an exception.
            if (!_collection.TryTake(out page, 30000)) // waits max 30s
            {
                return null;
            }
            _indexPopped++;
            // Runs only after a successful take, with the running count, so the third page popped
            // reports 3.
            CallbackPopped?.Invoke(_indexPopped);
            return page;
        }

        public CallbackInt CallbackPopped;

        public OutputDocumentPageBlockingQueue(uint uiMaxSize)
        {
            _collection = new BlockingCollection<CDocumentOutputPage>((int)uiMaxSize);
            _indexPopped = 0;
        }

        public bool AddPage(CDocumentOutputPage page)
        {
            _collection.Add(page);
            return true;
        }

        public void Close()
        {
            _collection.CompleteAdding();
        }
    }
}
