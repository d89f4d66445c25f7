/*
 * Orders history entries by Start and breaks ties with their per-instance Id, so distinct entries
 * never compare equal and ties keep an arbitrary but stable order.
 */
using System;
using System.Collections.Generic;

namespace SydaDor
{
    public class LogEntryComparer : Comparer<HistoryLogEntry>
    {
        public override int Compare(HistoryLogEntry x, HistoryLogEntry y)
        {
            if (ReferenceEquals(x, y))
                return 0;
            var result = Comparer<DateTime>.Default.Compare(x.Start, y.Start);
            if (result == 0)
                result = Comparer<Guid>.Default.Compare(x.Id, y.Id);
            return result;
        }
    }
}
