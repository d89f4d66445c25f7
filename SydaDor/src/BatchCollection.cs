/*
 * Holds a project's managed batches as a tree node that shows a warning overlay while in error,
 * and keeps that list in step with other snapshots and with batch files on disk. The code adds and
 * removes batches by setting each batch's Parent, not by calling Add or Remove. LockedToArray,
 * Update and ReadBatch work on array snapshots taken under one static lock, and make their Parent
 * changes under that same lock. Update matches batches by id and removes, refreshes or adopts
 * them. ReadBatch reuses a cached batch or parses its file. Two lazily built filters select
 * batches by current activity or by activity status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using IPSxCore;

namespace SydaDor
{
    [CollectionDataContract(IsReference = true)]
    public class BatchCollection : HierarchicalDataCollection<ManagedBatch>, IFilterable
    {
        /// <summary>
        /// Update passes this comparer to Except and Intersect; the common batches are then looked
        /// up again by Id.
        /// </summary>
        private readonly BatchIdComparer _comparer = new BatchIdComparer();

        /// <summary>
        /// A static lock shared by every instance, guarding snapshots and Parent changes.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// With a null parent, Parent is left unset.
        /// </summary>
        public BatchCollection(ManagedProject parent)
        {
            if (parent != null)
            {
                this.Parent = parent;
            }
        }

        public BatchCollection()
            : this(null)
        {
        }

        public override string DisplayName
        {
            get
            {
                return "Batches";
            }
        }

        public override ImageSource Icon
        {
            get
            {
                return Application.Current.TryFindResource("BatchesSmallImage") as ImageSource;
            }
        }

        public override ImageSource WarningOverlay
        {
            get
            {
                if (HasError)
                {
                    return Application.Current.TryFindResource("WarningOverlayImage") as ImageSource;
                }
                return null;
            }
        }

        /// <summary>
        /// Callers loop over the returned copy, so Parent changes made during their loop don't
        /// alter what they enumerate.
        /// </summary>
        public ManagedBatch[] LockedToArray()
        {
            lock (_lock)
            {
                return this.ToArray();
            }
        }

        /// <summary>
        /// Synchronizes with another snapshot by batch id: missing batches are detached after
        /// onDelete, shared ones are updated in place, and new ones are adopted by setting Parent.
        /// </summary>
        public void Update(BatchCollection other, OnDelete onDelete)
        {
            // Both snapshots are taken before any change. The three deferred queries below run
            // over these fixed arrays, so they don't see the detach and adopt steps. Example: this
            // holds A,B and other holds B,C, so A is removed, B is updated and C is adopted.
            var arrOther = other.LockedToArray();
            var arrThis = this.LockedToArray();
            var toRemove = arrThis.Except(arrOther, _comparer);
            var toAdd = arrOther.Except(arrThis, _comparer);
            var commons = arrOther.Intersect(arrThis, _comparer);

            foreach (var batchToRemove in toRemove)
            {
                lock (_lock)
                {
                    // If onDelete throws, the batch stays attached and the remaining removals,
                    // updates and adoptions are skipped.
                    onDelete(batchToRemove);
                    batchToRemove.Parent = null;
                }
            }

            foreach (var batchCommon in commons)
            {
                // Intersect yields the instances from arrOther, so the local instance with the
                // same Id is found and updated from it; the other collection's object is not
                // adopted for shared batches.
                var batchThis = arrThis.FirstOrDefault(t => t.Id == batchCommon.Id);
                if (batchThis != null)
                {
                    // Updates run outside the lock, unlike the detach and adopt steps.
                    batchThis.Update(batchCommon);
                }
            }

            foreach (var batchToAdd in toAdd)
            {
                lock (_lock)
                {
                    batchToAdd.Parent = this;
                }
            }
        }

        /// <summary>
        /// Lets outside code raise a change notification for this collection through the protected
        /// OnPropertyChanged.
        /// </summary>
        public void SendPropertyChanged(string property)
        {
            OnPropertyChanged(property);
        }

        public ManagedBatch ReadBatch(string batchFile, Guid batchId, ManagedProject project)
        {
            // A missing file gives null and leaves any cached batch with that id attached.
            if (!File.Exists(batchFile))
            {
                return null;
            }

            // A cached batch is reused only when the file's last write time equals its stored
            // value.
            var lastMod = File.GetLastWriteTimeUtc(batchFile).ToFileTimeUtc();
            var batchCache = this.LockedToArray().FirstOrDefault(m => m.Id == batchId);
            if (batchCache != null && batchCache.LastMod == lastMod)
            {
                return batchCache;
            }

            // If the file has no Batch element, null is returned and the collection is left
            // unchanged.
            ManagedBatch readBatch = null;
            using (var xml = XmlReader.Create(batchFile))
            {
                // MoveToContent skips the declaration and other leading nodes and stops on the
                // root element, so the scan starts there.
                xml.MoveToContent();
                var initial = xml.Depth;
                do
                {
                    if (xml.NodeType == XmlNodeType.Element)
                    {
                        if (xml.Name.Equals(@"Batch", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The batch is built with this collection as parent, and Parent is set
                            // again under the lock below.
                            readBatch = new ManagedBatch(xml, this, project);
                            // Only the first Batch element in the file is read.
                            break;
                        }
                    }
                }
                while (xml.Read() && (xml.Depth > initial));
            }

            if (readBatch != null)
            {
                lock (_lock)
                {
                    // The entry currently attached with this id is detached before the fresh one
                    // joins, so only one batch with this id stays attached.
                    var attached = this.FirstOrDefault(m => m.Id == batchId);
                    if (attached != null)
                    {
                        attached.Parent = null;
                    }
                    // Attaching the batch, setting its project and storing lastMod happen together
                    // under the lock, so a later call with an unchanged file returns this instance
                    // from the cache.
                    readBatch.Parent = this;
                    readBatch.SetProjectRef(project);
                    readBatch.SetLastMod(lastMod);
                }
            }

            return readBatch;
        }

        private List<IDataFilter> filters;
        /// <summary>
        /// The list is built on first access, holding the activity and activity status filters.
        /// </summary>
        public IEnumerable<IDataFilter> DataFilters
        {
            get
            {
                if (filters == null)
                {
                    filters = new List<IDataFilter>();
                    filters.Add(new ActivityFilter());
                    filters.Add(new ActivityStatusFilter());
                }
                return filters;
            }
        }
    }

    #region Data Filters

    public sealed class ActivityFilter : IDataFilter
    {
        #region Properties

        public string DisplayName
        {
            get
            {
                return "Activity";
            }
        }

        private List<string> filterValues;
        /// <summary>
        /// The three stage names are created once and reused on later reads.
        /// </summary>
        public IEnumerable FilterValues
        {
            get
            {
                if (filterValues == null)
                {
                    filterValues = new List<string>();
                    filterValues.Add("Capture");
                    filterValues.Add("Validation");
                    filterValues.Add("Exportation");
                }
                return filterValues;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Items that are not ManagedBatch never match.
        /// </summary>
        public bool ApplyFilter(object item, string filterValue)
        {
            if (!(item is ManagedBatch))
            {
                return false;
            }

            // Compares against the localized display name, so the English filter values match only
            // when the resources return those same strings.
            if (((ManagedBatch)item).CurrentActivity.DisplayName.Equals(filterValue))
            {
                return true;
            }
            return false;
        }

        public ActivityFilter()
        {
        }
        #endregion
    }

    public class ActivityStatusFilter : IDataFilter
    {
        #region Properties

        public string DisplayName
        {
            get
            {
                return "Activity Status";
            }
        }

        private List<string> filterValues;
        /// <summary>
        /// Only four statuses are offered, so a batch in any other status matches none of these
        /// values.
        /// </summary>
        public IEnumerable FilterValues
        {
            get
            {
                if (filterValues == null)
                {
                    filterValues = new List<string>();
                    filterValues.Add(ActivityStatus.AwaitingRetrieval.ToString());
                    filterValues.Add(ActivityStatus.Locked.ToString());
                    filterValues.Add(ActivityStatus.Paused.ToString());
                    filterValues.Add(ActivityStatus.RetrievalError.ToString());
                }
                return filterValues;
            }
        }
        #endregion

        #region Methods

        public bool ApplyFilter(object item, string filterValue)
        {
            if (!(item is ManagedBatch))
            {
                return false;
            }

            // Matching uses the status enum's name, the same text that FilterValues lists.
            if (((ManagedBatch)item).CurrentActivityStatus.ToString().Equals(filterValue))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
    #endregion
}
