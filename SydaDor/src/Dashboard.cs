/*
 * Shows batch figures for a project manager. It keeps three status counters in a chart array and a
 * flat list of the non-deleted batches across the managed projects. UpdateCounters gets the counts
 * from the parent ProjectManager, filtered by the Today flag, and reports whether any counter
 * changed. UpdateAllBatches matches AllBatches against the projects' current batches by id and
 * updates the items it already holds in place. The visibility and service-list properties depend
 * only on the repository type that ManagedProjectServiceFacade reports.
 */
using IPSxCore;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Engine = WPFLocalizeExtension.Engine;

namespace SydaDor
{
    public class Dashboard : HierarchicalData
    {
        private ProjectManager parent = null;
        /// <summary>
        /// Chooses which counts GetBatchCounter returns. It changes only through the Today
        /// property.
        /// </summary>
        private bool today = false;
        private BatchIdComparer batchIdComparer = new BatchIdComparer();
        /// <summary>
        /// The counter setters set this whenever a value actually changes. It starts true, so
        /// IsDirty reports stale data until the first UpdateCounters.
        /// </summary>
        private bool isDirty = true;

        public Dispatcher Dispatcher { get; set; } = null;

        #region Properties (HierarchicalData)

        public override string DisplayName { get { return Engine.LocalizeDictionary.GetString("Batches"); } }
        public override ImageSource Icon { get { return Application.Current.TryFindResource("DashboardSmallImage") as ImageSource; } }

        public bool IsDirty { get { return isDirty; } }
        #endregion

        #region Constructors

        public Dashboard(ProjectManager parent)
        {
            Parent = parent;
            // Captures the dispatcher of whichever thread runs the constructor.
            Dispatcher = Dispatcher.CurrentDispatcher;
            AllBatches = new ObservableCollectionEx<ManagedBatch>();

        }

        #endregion

        /// <summary>
        /// Clears isDirty and assigns the three counts, then returns whether any changed; each
        /// setter sets isDirty only if its value differs. Example: if only OnHold goes from 2 to 3,
        /// the result is true, and a repeat call with the same counts returns false. isDirty is
        /// cleared again on exit, so IsDirty stays false until a setter changes something.
        /// </summary>
        public bool UpdateCounters()
        {
            var counter = ((ProjectManager)Parent).GetBatchCounter(today);
            isDirty = false;
            OnHoldBatches = counter[BatchStatus.OnHold];
            OnErrorBatches = counter[BatchStatus.OnError];
            ProcessedBatches = counter[BatchStatus.Processed];
            var result = isDirty;
            isDirty = false;
            return result;
        }

        public ObservableCollectionEx<ManagedBatch> AllBatches { get; private set; }

        /// <summary>
        /// Does nothing when the parent ProjectManager has no ManagedProjects. Otherwise it removes
        /// batches that are gone, updates batches present on both sides, then appends new ones.
        /// </summary>
        public void UpdateAllBatches(ManagedProjectCollection managedProjects)
        {
            if (((ProjectManager)Parent).ManagedProjects == null)
                return;

            // Batches marked Deleted are left out, so a batch deleted in its project falls into
            // the removed set below.
            var pmBatchesUpdated = new List<ManagedBatch>();
            foreach (var project in managedProjects)
            { 
                if(project.Batches != null)
                    foreach (var b in project.Batches)
                        if (b.ContentState != ContentState.Deleted)
                            pmBatchesUpdated.Add(b);
            }
            var pmBatches = pmBatchesUpdated.ToArray(); ;
            var ourBatches = AllBatches.ToArray();

            // The set operations use batchIdComparer. removed holds our instances, while added and
            // mutual hold the projects' instances. Example: ours {A,B} and the projects' {B,C}
            // give removed A, mutual B and added C.
            var removed = ourBatches.Except(pmBatches, batchIdComparer);
            var added = pmBatches.Except(ourBatches, batchIdComparer);
            var mutual = pmBatches.Intersect(ourBatches, batchIdComparer);


            foreach (ManagedBatch b in removed)
                AllBatches.Remove(b);

            // Existing items are updated in place rather than replaced, so bindings to them see
            // the new values. The projects' copy only supplies the data.
            foreach (ManagedBatch batchCommon in mutual)
            {
                ManagedBatch ourBatch = ourBatches.FirstOrDefault(t => t.Id == batchCommon.Id);
                if (ourBatch != null)
                    ourBatch.Update(batchCommon);
            }
            foreach (ManagedBatch b in added)
                AllBatches.Add(b);
        }

        #region Publics

        /// <summary>
        /// Entries sit at fixed positions: 0 on error, 1 on hold, 2 processed. The count properties
        /// below read and write Types at these indexes.
        /// </summary>
        public ChartWriter [] StatCollection { get { return chartData; } }

        private ChartWriter [] chartData = new[] 
        {
            new ChartWriter("On Error", 0),
            new ChartWriter("On Hold", 0), 
            new ChartWriter("Processed", 0)
        };

        public bool Today
        {
            get
            {
                return today;
            }

            set
            {
                if (today == value)
                    return;

                today = value;
                // The counter notifications are raised here too, but the counts themselves change
                // only at the next UpdateCounters, which passes the new flag to GetBatchCounter.
                OnPropertyChanged("Today");

                OnPropertyChanged("OnHoldBatches");
                OnPropertyChanged("OnErrorBatches");
                OnPropertyChanged("ProcessedBatches");
            }
        }

        public int OnHoldBatches
        {
            get
            {
                return chartData[1].Types;
            }

            set
            {
                if (value == OnHoldBatches)
                    return;

                chartData[1].Types = value;
                OnPropertyChanged("OnHoldBatches");
                isDirty = true;
            }
        }

        public int OnErrorBatches
        {
            get
            {
                return chartData[0].Types;
            }

            set
            {
                if (value == OnErrorBatches)
                    return;

                chartData[0].Types = value;
                OnPropertyChanged("OnErrorBatches");
                isDirty = true;
            }
        }

        public int ProcessedBatches
        {
            get
            {
                return chartData[2].Types;
            }

            set
            {
                if (value == ProcessedBatches)
                    return;

                chartData[2].Types = value;
                OnPropertyChanged("ProcessedBatches");
                isDirty = true;
            }
        }
        #endregion

        public Visibility ServerSettingsVisibility
        {
            get
            {
                // Server repositories show server settings; any other repository type collapses
                // them.
                if( ManagedProjectServiceFacade.ReposType == ReposType.Server)
                {
                    return Visibility.Visible;
                }
                
                return Visibility.Collapsed;
            }
        }
        public Visibility ServiceSettingsVisibility
        {
            get
            {
                if (ManagedProjectServiceFacade.ReposType == ReposType.Service)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }
        public string ServiceList
        {
            get
            {
                // Server repositories give a single service name; every other type gives the
                // two-name list.
                if (ManagedProjectServiceFacade.ReposType == ReposType.Server)
                {
                    return "IPS11Server";
                }

                return "IPS11Service, IPS11Invoice";
            }
        }
    }
}
