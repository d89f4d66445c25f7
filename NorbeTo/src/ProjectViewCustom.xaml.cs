/*
 * Edits one managed project's activity permissions, execution modes, and batch and document
 * counters inside an EditableControl. The constructor builds a working copy of the activities and
 * binds the list to it, so activity edits stay off the project until EndEdit. BeginEdit reads the
 * current counters from the local service and keeps them as originals. EndEdit calls SaveProject,
 * which copies activity settings back by index, locks the project, saves it, writes the counters
 * if either one changed, and unlocks. BeginEdit must run before EndEdit, or the counter comparison
 * uses zeros.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RenvaVel;
using IPSxCore;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    /// <summary>
    /// Interaktionslogik für ProjectViewCustom.xaml
    /// </summary>
    public partial class ProjectViewCustom : EditableControl
    {
        #region Private
        /// <summary>
        /// Kopie der Aktivitaeten
        /// </summary>
        private ActivityCollection  ActivitiesCopy;
        /// <summary>
        /// Wert des JobCounters
        /// </summary>
        private int                 batchCounterValue;
        /// <summary>
        /// Wert des AktencounterCounters
        /// </summary>
        private int                 documentCounterValue;
        #endregion

        /// <summary>
        /// The selected Managed Project
        /// </summary>
        private ManagedProject      managedProject;

        /// <summary>
        /// default ctor
        /// </summary>
        /// <param name="managedProject">The ManagedProject to view/edit</param>
        public ProjectViewCustom(ManagedProject managedProject)
        {
            InitializeComponent();
            this.managedProject     = managedProject;

            if (ProjectManagerHelper.Configuration != null)
            {
                ProjectManagerHelper.Configuration.ResetAuthorizeGroups();
            }

            ActivitiesCopy = new ActivityCollection();

            foreach (Activity activity in managedProject.Activities)
            {
                // The result is not kept. ActivitiesCopy fills only through this constructor, and
                // SaveProject relies on each copy sitting at the same index as its original.
                new Activity(ActivitiesCopy, activity.Name, activity.ExecutionMode, activity.AuthorizedGroupRefs.ToArray());
            }

            // The activity list shows the copy, while the other bindings in the view resolve
            // against the project itself.
            ActivityList.ItemsSource = ActivitiesCopy;
            this.DataContext        = managedProject;
        }

        #region Save/Load

        /// <summary>
        /// Saves the currently edited Managed Project
        /// </summary>
        private void SaveProject()
        {
            if (this.managedProject == null)
            {
                return;
            }

            if (this.ActivitiesCopy == null)
            {
                return;
            }

            // The copy-back pairs activities by position and runs over the project's count, so
            // both collections must keep the same order and length.
            for (int i = 0; i < this.managedProject.Activities.Count; ++i)
            {
                this.managedProject.Activities[i].AuthorizedGroupRefs = this.ActivitiesCopy[i].AuthorizedGroupRefs;
                this.managedProject.Activities[i].ExecutionMode = this.ActivitiesCopy[i].ExecutionMode;
            }

            IManagedProjectService service      = ManagedProjectServiceFacade.LocalService;
            if (service == null)
            {
                CMessageBox.Show(LocalizeDictionary.GetString("CurrentServiceError"), LocalizeDictionary.GetString("Error"), eMessageBoxButton.OK, eMessageBoxImage.Error, eMessageBoxResult.OK);
                return;
            }

            // The second argument to TryLockProject is true here, while TryUnlockProject below
            // receives false.
            if (!service.TryLockProject(this.managedProject, true))
            {
                CMessageBox.Show(string.Format(LocalizeDictionary.GetString("ManagedProjectLockedError"), managedProject.Name), LocalizeDictionary.GetString("Error"), eMessageBoxButton.OK, eMessageBoxImage.Error, eMessageBoxResult.OK);
                return;
            }

            ProjectManager      config  = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;
            // The project is touched before it is saved, so the save carries that update.
            managedProject.Touch(null);
            config.SaveProject(managedProject);

            // Both counters are written as soon as either one changed. For example, batch goes
            // from 5 to 6 and document stays at 10, so both are written and document is stored as
            // 10 again.
            if (this.BatchCounter.Value != this.batchCounterValue || this.DocumentCounter.Value != this.documentCounterValue)
            {
                service.WriteCounter(this.managedProject, "batch.counter", (int)this.BatchCounter.Value);
                service.WriteCounter(this.managedProject, "document.counter", (int)this.DocumentCounter.Value);
            }

            // The unlock is reached only after a successful lock and save. The early returns above
            // happen before any lock is taken.
            service.TryUnlockProject(this.managedProject, false);
        }

        #endregion



        #region EditControl overrides

        /// <summary>
        /// Starting the edit operation
        /// </summary>
        public override void BeginEdit()
        {
            IManagedProjectService managedProjectService = ManagedProjectServiceFacade.LocalService;
            if (managedProjectService == null)
            {
                CMessageBox.Show(LocalizeDictionary.GetString("CurrentServiceError"), LocalizeDictionary.GetString("Error"), eMessageBoxButton.OK, eMessageBoxImage.Error, eMessageBoxResult.OK);
                return;
            }
            // These values are the baseline that SaveProject compares against to decide whether
            // counters need writing.
            batchCounterValue = managedProjectService.ReadCounter(this.managedProject, "batch", null);
            documentCounterValue = managedProjectService.ReadCounter(this.managedProject, "document", null);
            // The counter controls start from the stored values, so an unchanged dialog writes no
            // counters.
            this.BatchCounter.Value = this.batchCounterValue;
            this.DocumentCounter.Value = this.documentCounterValue;
        }

        /// <summary>
        /// Ending the edit operation
        /// </summary>
        public override void EndEdit()
        {
            SaveProject();
        }

        #endregion
    }
}
