/*
 * Keeps one integer count per BatchStatus value, each seeded to zero so every status is present
 * from construction on. Counters can be copied, summed, zeroed and compared status by status, and
 * are stored as one XML element whose attributes map status names to counts; Write produces what
 * Read consumes.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using IPSxCore;

namespace SydaDor
{
    public class BatchCounter : System.Collections.Generic.Dictionary<BatchStatus, int>
    {
        public BatchCounter()
        {
            foreach (var batchStatusEntry in (BatchStatus[])Enum.GetValues(typeof(BatchStatus)))
                this[batchStatusEntry] = 0;
        }

        /// <summary>
        /// Sets the count: the data-contract reader adds each status the constructor already holds.
        /// </summary>
        public new void Add(BatchStatus key, int value) => this[key] = value;

        /// <summary>
        /// The base dictionary starts empty here, so Copy adds one key for each enum value, taking
        /// its count from other.
        /// </summary>
        public BatchCounter(BatchCounter other)
        {
            Copy(other);
        }

        public void Append(BatchCounter other)
        {
            // Adds other's count to this one per status; for example, 2 here and 3 in other leaves
            // 5.
            foreach (var batchStatusEntry in ((BatchStatus[])Enum.GetValues(typeof(BatchStatus))).Distinct())
                this[batchStatusEntry] += other[batchStatusEntry];
        }

        public void Reset()
        {
            // Keys are copied to an array first so the loop does not enumerate the collection it
            // writes to.
            var statusKeys = Keys.ToArray();
            foreach (var batchStatusEntry in statusKeys)
                this[batchStatusEntry] = 0;
        }

        public void Copy(BatchCounter other)
        {
            foreach (var batchStatusEntry in (BatchStatus[])Enum.GetValues(typeof(BatchStatus)))
                this[batchStatusEntry] = other[batchStatusEntry];
        }

        public void Read(XmlReader xml)
        {
            // Walks the current element's attributes and skips any whose name is not a status or
            // whose value is not an integer; statuses with no attribute keep their present count.
            while (xml.HasAttributes && xml.MoveToNextAttribute())
            {
                var success = Enum.TryParse(xml.Name, out BatchStatus key);
                success &= int.TryParse(xml.Value, out int value);
                if (success)
                    this[key] = value;
            }
        }

        public void Write(XmlWriter xml, string name)
        {
            xml.WriteStartElement(name);

            var statusKeys = Keys.ToArray();
            foreach (var statusEntry in statusKeys)
                xml.WriteAttributeString(statusEntry.ToString(), this[statusEntry].ToString());

            xml.WriteEndElement();
        }

        public override bool Equals(object obj)
        {
            var other = obj as BatchCounter;
            if (other == null)
                return false;
            // Equal only when every status holds the same count in both.
            foreach (var batchStatusEntry in (BatchStatus[])Enum.GetValues(typeof(BatchStatus)))
            {
                if (other[batchStatusEntry] != this[batchStatusEntry])
                    return false;
            }
            return true;
        }
    }


}
