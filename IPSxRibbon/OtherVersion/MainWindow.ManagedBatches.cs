/*
 * Manages the batches of a server-managed project from the main window. A polling loop refreshes
 * service and network status, activity flags and batch lists. Check-out, check-in, discard and
 * open-and-import run their service calls on worker tasks; deletion runs inline. Each of these
 * worker operations calls InitCancel on the local service, shows progress and pauses data updates
 * with StopDataUpdate. A finally block then saves the node tree to the project cache, hides
 * progress and calls StartDataUpdate. Batch locks taken with TryLockBatch are given back with
 * TryUnlockBatch on failure paths, and faults reach EndTask through a continuation that runs only
 * when the task fails.
 */
using IPSx.Api;
using IPSxCompare;
using RenvaVel;
using IPSxCore;
using IPSxCore.Exceptions;
using IPSxCore.Expression;
using IPSxDesigner;
using NorbeTo;
using NorbeTo.ConfigurationPaneControl;
using NorbeTo.ImageView;
using NorbeTo.InputView;
using NorbeTo.ItemViewControl;
using NorbeTo.OperationControl;
using NorbeTo.OutputView;
using NorbeTo.Project;
using NorbeTo.PropertyPane;
using NorbeTo.ProxySettingsView;
using NorbeTo.ScanView;
using NorbeTo.ServerLogView;
using NorbeTo.SqlSettingsView;
using NorbeTo.TraceView;
using DraneTia;
using IPSxReport;
using IPSxRibbon.Document;
using IPSxRibbon.Setup;
using IPSxRibbon.WPFHelpers;
using IPSxScan;
using IPSxScanProCommon;
using SydaDor;
using Microsoft.Windows.Controls.Ribbon;
using RibbonControlsLibrary;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.ServiceProcess;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using WPFLocalizeExtension.Engine;

namespace IPSxRibbon
{
	public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException, IComponentConnector
	{
		/// <summary>
		/// Long-lived polling loop that leaves only after a WaitOne on _autoUpdate returns true.
		/// The WaitOne timeouts set the pace: about one pass per second normally, and one per 250
		/// ms while a project navigator update is signalled. Without an _updater it returns at
		/// once.
		/// </summary>
		private void AutoUpdate()
		{
			if (_updater == null)
			{
				return;
			}
			ProjectManager currentConfiguration = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;
			NetworkStatus status = new NetworkStatus();
			bool connected = false;
			if (UseRemoteServer)
			{
				status.Init("Global\\" + SystemVariables.AssemblyName + "-NetworkStatus:IPS11Server");
				// Starts as the opposite of the current state, so the first UI pass sees a
				// difference and pushes the real status and tooltip to NetworkStatusControl.
				connected = !status.Connected;
			}
			while (true)
			{
				try
				{
					// A signalled _doProjectNavigatorUpdate switches the loop to refreshing the
					// whole managed project list instead of the current project's batches. The 250
					// ms wait on _autoUpdate doubles as the delay and the stop check.
					if (_doProjectNavigatorUpdate.WaitOne(1))
					{
						if (!_autoUpdate.WaitOne(250))
						{
							if (_dataUpdate.WaitOne(1))
							{
								// Reloads the project list with forceUpdate, merges it into the
								// configuration's managed projects with DeleteData passed along,
								// then syncs all of them.
								_updater.LoadManagedProjects(forceUpdate: true);
								currentConfiguration.ManagedProjects.Update(_updater.ManagedProjects, DeleteData);
								currentConfiguration.SyncAll(_updater.ManagedProjects);
							}
							else
							{
								// While data updates are paused, _dataUpdateDone is set to report
								// that this pass did no data work.
								_dataUpdateDone.Set();
							}
							continue;
						}
						break;
					}
					// Normal pace: waits up to one second for the stop signal before each refresh
					// pass.
					if (_autoUpdate.WaitOne(1000))
					{
						break;
					}
					// Status controls belong to the UI thread, so they are refreshed through the
					// Dispatcher. The captured connected flag carries the last state between
					// passes, so the tooltip changes only when the connection state flips.
					base.Dispatcher.BeginInvoke((Action)delegate
					{
						ServiceStatusControl.Refresh();
						if (UseRemoteServer && connected != status.Connected)
						{
							NetworkStatusControl.Connected = status.Connected;
							if (status.Connected)
							{
								NetworkStatusControl.ConnectionToolTip = string.Format(LocalizeDictionary.GetString("ConnectedTo"), ManagedProjectServiceSettings.Settings.CurrentServer?.Name);
							}
							else
							{
								NetworkStatusControl.ConnectionToolTip = LocalizeDictionary.GetString("Disconnected");
							}
							connected = status.Connected;
						}
					});
					base.Dispatcher.BeginInvoke((Action)delegate
					{
						// Counts background activities on the shared activity semaphore and raises
						// ActivityInProgress for bindings.
						_backgroundActivityCounter.Init(SystemVariables.ActivitySemaphore);
						ActivityInProgress = _backgroundActivityCounter.Count() > 0;
						OnPropertyChanged("ActivityInProgress");
					});
					// Batch data is refreshed only while _dataUpdate is signalled; otherwise
					// _dataUpdateDone is set and the pass ends here.
					if (!_dataUpdate.WaitOne(1))
					{
						_dataUpdateDone.Set();
						continue;
					}
					ManagedProject managedProject = ManagedProjectServiceFacade.ManagedProject;
					if (managedProject == null)
					{
						continue;
					}
					// Reloads the current project from the updater to get its error message,
					// refreshes its batches from the service and merges them into ProjectBatches.
					ManagedProject loadedProject = _updater.LoadProject(managedProject.Id, _updater.ManagedProjects);
					managedProject.UpdateBatchesFromService();
					_managedProjectErrorDispatcher.SetMessage(loadedProject.ErrorMessage);
					currentConfiguration.SyncManagedBatches(managedProject.Batches, currentConfiguration.ProjectBatches);
					if (currentConfiguration.ProjectBatches != null)
					{
						// Counts checked-in batches that are on error, or ready at an activity the
						// service is not authorized for. For example, one ready user batch, one
						// batch on error and one ready at a service-authorized activity give 2.
						BatchReadyCount = currentConfiguration.ProjectBatches.Count((ManagedBatch t) => t.CheckedIn && ((t.IsReady && !t.CurrentActivity.IsServiceAuthorized) || t.IsOnError));
						// A batch checked out here that the server has marked as deleted triggers
						// a warning and a check-in. Resetting _dataUpdate makes later passes skip
						// this block, so the warning is not raised again until data updates
						// resume.
						ManagedBatch deletedBatch = currentConfiguration.ProjectBatches.FirstOrDefault((ManagedBatch t) => t.CheckedOut && t.ContentState == ContentState.Deleted);
						if (deletedBatch != null)
						{
							_dataUpdate.Reset();
							base.Dispatcher.BeginInvoke((Action)delegate
							{
								Show(string.Format(LocalizeDictionary.GetString("MarkedForDeletion0"), deletedBatch.Name), LocalizeDictionary.GetString("Warning"));
								Node batch = root.Find(deletedBatch.Id);
								if (batch != null)
								{
									// DoCheckIn sorts by the third item, here the batch's LastMod.
									DoCheckIn(new Tuple<Node, bool, long>[1]
									{
										new Tuple<Node, bool, long>(batch, item2: false, deletedBatch.LastMod)
									});
								}
							});
						}
					}
					else
					{
						BatchReadyCount = 0;
					}
					// The process gear shows only when VelvaNia returns true and some batch waits
					// at validation without being on error.
					ShowProcessGear = SystemVariables.VelvaNia() && currentConfiguration.ProjectBatches != null && currentConfiguration.ProjectBatches.Any((ManagedBatch p) => p.CurrentActivity.IsValidation && p.CurrentActivityStatus == ActivityStatus.Waiting && !p.IsOnError);
					// Makes WPF re-query CanExecute so commands reflect the new batch states.
					CommandManager.InvalidateRequerySuggested();
				}
				catch (OperationCanceledException)
				{
					// A cancelled operation only ends this pass; the loop carries on.
					_dataUpdateDone.Set();
					continue;
				}
				catch (Exception ex)
				{
					// Other errors are traced and polling continues after a 250 ms pause, which is
					// also where a stop signal is honoured.
					Trace.TraceError(ex.Message);
					if (_autoUpdate.WaitOne(250))
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Maps a tree node to the managed batch with the same Guid in the current managed project.
		/// Returns null for a null node, no managed project, a node without a batch, no match, or
		/// an exception while searching, which is logged.
		/// </summary>
		private static ManagedBatch GetManagedBatch(Node node)
		{
			if (node == null)
			{
				return null;
			}
			ManagedProject managedProject = ManagedProjectServiceFacade.ManagedProject;
			if (managedProject == null)
			{
				return null;
			}
			Batch batch = node.GetBatch();
			if (batch == null)
			{
				return null;
			}
			ManagedBatch result = null;
			try
			{
				result = managedProject.Batches.FirstOrDefault((ManagedBatch m) => m.Id == batch.Guid);
			}
			catch (Exception ex)
			{
				Log.TraceException(ex);
			}
			return result;
		}

		/// <summary>
		/// A batch may be opened only if it has an authorized or service-authorized activity, has
		/// no owner or is owned by the current user, and the project has a validation activity. It
		/// is refused while automatic service validation is pending on it in an Invoice project,
		/// and once export has finished.
		/// </summary>
		private static bool CanOpenAndImport(ManagedBatch batch)
		{
			if (batch == null)
			{
				return false;
			}
			if (!batch.ProjectActivities.Any((Activity a) => a.IsAuthorized || a.IsServiceAuthorized))
			{
				return false;
			}
			if (batch.Owner != null && batch.Owner != ProjectManager.CurrentUser)
			{
				return false;
			}
			Activity validation = ManagedProjectServiceFacade.ManagedProject?.Validation;
			if (validation == null)
			{
				return false;
			}
			if (Project.Current != null && Project.Current.Invoice && validation.IsAutomatic && validation.IsServiceAuthorized && batch.CurrentActivity.IsValidation && batch.CurrentActivityStatus == ActivityStatus.Waiting)
			{
				return false;
			}
			if (batch.CurrentActivity.IsExportation && batch.CurrentActivityStatus == ActivityStatus.Finished)
			{
				return false;
			}
			return true;
		}

		private Node BatchCheckOut(IManagedProjectService service, ManagedBatch batch)
		{
			Guid projectId = batch.ProjectRef.Id;
			string projectName = batch.ProjectRef.Name;
			// The service returns an unstarted task that runs on this thread, so the check-out has
			// finished and the batch is in root before Find is called.
			service.BatchCheckOut(projectId, batch.Id, root).RunSynchronously();
			Node node = root.Find(batch.Id);
			if (node == null)
			{
				return null;
			}
			ItemWithFields itemWithFields = node.GetItemWithFields();
			// Batch fields are handed to OnDownload handlers as an IPSxNode copy; values the
			// handlers leave or change are written back below.
			if (itemWithFields != null && itemWithFields.Fields.Any())
			{
				IPSxNode ipsxNode = new IPSxNode(IPSxNodeType.Batch, batch.Id, batch.Name, itemWithFields.Kind);
				foreach (Field field in itemWithFields.Fields)
				{
					ipsxNode.Fields.Add(new IPSxField(field.Name, field.Value));
				}
				if (ProjectManager.CurrentUser != null)
				{
					// CurrentUser is added as an extra field. If the batch has a field with that
					// name, the write-back fills it with the user name.
					ipsxNode.Fields.Add(new IPSxField("CurrentUser", ProjectManager.CurrentUser.Name));
				}
				GlobalContext.SendEvent("OnDownload", ipsxNode);
				// Null values are skipped. The rest go to the field whose name matches the label
				// ignoring case, and labels with no such field are dropped.
				foreach (IPSxField ipsxField in ipsxNode.Fields)
				{
					if (ipsxField.Value == null)
					{
						continue;
					}
					Field targetField = itemWithFields.Fields.FirstOrDefault((Field f) => string.Equals(f.Name, ipsxField.Label, StringComparison.InvariantCultureIgnoreCase));
					if (targetField == null)
					{
						continue;
					}
					// Dates and numbers are formatted with the target field's culture; for
					// example, the double 3.5 becomes "3,5" under a culture using a comma as the
					// decimal separator. Other values fall back to ToString.
					if (ipsxField.Value is DateTime && (targetField.Descriptor.Type.BaseType == BaseType.Time || targetField.Descriptor.Type.BaseType == BaseType.Date || targetField.Descriptor.Type.BaseType == BaseType.Timestamp))
					{
						targetField.Value = ((DateTime)ipsxField.Value).ToString(targetField.Descriptor.Culture.Info);
					}
					else if (ipsxField.Value is double && (targetField.Descriptor.Type.BaseType == BaseType.Double || targetField.Descriptor.Type.BaseType == BaseType.Float || targetField.Descriptor.Type.BaseType == BaseType.Integer || targetField.Descriptor.Type.BaseType == BaseType.Int32 || targetField.Descriptor.Type.BaseType == BaseType.Int64))
					{
						targetField.Value = ((double)ipsxField.Value).ToString(targetField.Descriptor.Culture.Info);
					}
					else
					{
						targetField.Value = ipsxField.Value.ToString();
					}
				}
			}
			// Reached only when the node was found; a missing node has already returned null.
			service.Log("CheckOut", projectName, batch.Name, batch.CurrentActivityLocalizedName, batch.CurrentActivityStatusDisplayName);
			return node;
		}

		/// <summary>
		/// Opens the batch's project if it is not the current one, checks the batch out if it is
		/// still checked in, then navigates to it. For a batch already checked out in the current
		/// project, it only closes the batch window.
		/// </summary>
		private void OpenAndImport(ManagedBatch batch)
		{
			if (batch == null)
			{
				return;
			}
			IManagedProjectService localService = ManagedProjectServiceFacade.LocalService;
			localService.InitCancel();
			Guid id = batch.ProjectRef.Id;
			string name = batch.ProjectRef.Name;
			bool loadProject = true;
			ManagedProject managedProject = ManagedProjectServiceFacade.ManagedProject;
			if (managedProject != null)
			{
				loadProject = id != managedProject.Id;
			}
			// Only a checked-in batch needs a lock and a check-out. A failed lock throws a
			// localized error before the project or batch is touched.
			bool checkoutBatch = batch.CheckedIn;
			if (checkoutBatch && !localService.TryLockBatch(batch))
			{
				throw new Exception(string.Format(LocalizeDictionary.GetString("UnableLockBatch"), batch.Name));
			}
			// A batch waiting at validation is moved to Started under the current user before it
			// is opened.
			if (batch.CurrentActivityStatus == ActivityStatus.Waiting && batch.CurrentActivity.IsValidation)
			{
				localService.UpdateManagedBatch(batch, ActivityStatus.Started, ProjectManager.CurrentUser.Id, LocalizeDictionary.GetString("UserCancelled"), force: false);
			}
			// Switching projects closes the current one and opens the new one here; the load
			// itself runs in the task below.
			if (loadProject)
			{
				CloseProject(true);
				ManagedProjectServiceFacade.OpenProject(id, name, false);
			}
			else
			{
				CloseApplicationMenu();
				if (!checkoutBatch)
				{
					BatchViewCustomItemMainApp.CloseWindow();
					return;
				}
			}
			ShowOpeningProgress();
			StopDataUpdate(false);
			// The worker loads the project if needed, then checks out. Any failure unlocks the
			// batch and rethrows for EndTask, and the finally block saves the tree and resumes
			// data updates in every case.
			Task task = new Task(delegate
			{
				Node batchNode = null;
				try
				{
					if (loadProject)
					{
						IsLoadingProject = true;
						Task<Project> loadTask = ManagedProjectServiceFacade.LoadProject();
						loadTask.RunSynchronously();
						ManagedProjectServiceFacade.EndLoadProject();
						// A null project means loading failed, so the lock is given back and the
						// project list is shown again.
						if (loadTask.Result == null)
						{
							if (checkoutBatch)
							{
								localService.TryUnlockBatch(batch, false);
							}
							MenuOpenProjects(true);
							return;
						}
						OnFinishLoading(loadTask.Result);
					}
					if (checkoutBatch)
					{
						base.Dispatcher.BeginInvoke((Action)delegate
						{
							// The progress window is shown on the UI thread, with
							// CancelBatchCheckout as its cancel action.
							IdrsProgressWindow.Show(LocalizeDictionary.GetString("Downloading"), LocalizeDictionary.GetString("Preparing"), ManagedProjectServiceFacade.CancelBatchCheckout);
						});
						batchNode = BatchCheckOut(localService, batch);
						if (batchNode == null)
						{
							localService.TryUnlockBatch(batch, false);
							return;
						}
					}
				}
				catch (Exception)
				{
					if (batch != null)
					{
						localService.TryUnlockBatch(batch, false);
					}
					throw;
				}
				finally
				{
					Storage.Save(root, Project.Current.Cache);
					BatchViewCustomItemMainApp.CloseWindow();
					IsLoadingProject = false;
					HideModalProgress();
					StartDataUpdate();
				}
				// Navigation runs synchronously on the UI thread after the finally block, so the
				// tree is already saved and progress hidden.
				if (batchNode != null)
				{
					base.Dispatcher.Invoke(delegate
					{
						Goto(batchNode, false);
						Focus();
						CommandManager.InvalidateRequerySuggested();
					});
				}
			});
			// With NotOnRanToCompletion and NotOnCanceled, EndTask runs only when the worker
			// faulted.
			task.ContinueWith(EndTask, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);
			task.Start();
		}

		/// <summary>
		/// Does nothing while the file menu is open.
		/// </summary>
		private void OnCheckOut(object sender, ExecutedRoutedEventArgs e)
		{
			if (!isFileMenuOpened)
			{
				BatchCheckOutControl.ShowDialog(new BatchCheckOutControl.DoCheckOut(DoCheckOut), "", null);
			}
		}

		private void DoCheckOut(ManagedBatch[] batches)
		{
			// Batches are processed oldest LastMod first, so the last one checked out, which the
			// view moves to, is the most recently modified.
			ManagedBatch[] orderedBatches = batches.OrderBy((ManagedBatch b) => b.LastMod).ToArray();
			ManagedProject project = ManagedProjectServiceFacade.ManagedProject;
			IManagedProjectService localService = ManagedProjectServiceFacade.LocalService;
			localService.InitCancel();
			IdrsProgressWindow.Show(LocalizeDictionary.GetString("Downloading"), LocalizeDictionary.GetString("Preparing"), ManagedProjectServiceFacade.CancelBatchCheckout);
			ShowModalProgress();
			StopDataUpdate(false);
			Task task = new Task(delegate
			{
				Node batchNode = null;
				ManagedBatch managedBatch = null;
				try
				{
					int index = 0;
					int count = orderedBatches.Length;
					// A single batch gets 0 as the progress extent. Three batches give 3, with
					// index running 0, 1, 2 and then set to 3 after the loop.
					IdrsProgressWindow.Instance.Reset(count > 1 ? count : 0);
					ManagedBatch[] array = orderedBatches;
					foreach (ManagedBatch orderedBatch in array)
					{
						managedBatch = orderedBatch;
						// A failed lock aborts the remaining batches. Only the batch being handled
						// is unlocked in the catch, so earlier ones stay checked out.
						if (!localService.TryLockBatch(orderedBatch))
						{
							throw new UserException(LocalizeDictionary.GetString("LockBatchError"));
						}
						if (orderedBatch.CurrentActivityStatus == ActivityStatus.Waiting && orderedBatch.CurrentActivity.IsValidation)
						{
							localService.UpdateManagedBatch(orderedBatch, ActivityStatus.Started, ProjectManager.CurrentUser.Id, LocalizeDictionary.GetString("UserCancelled"), force: false);
						}
						IdrsProgressWindow.Instance.Set(index++);
						IdrsProgressWindow.Instance.SetMessage(orderedBatch.DisplayName);
						batchNode = BatchCheckOut(localService, orderedBatch);
					}
					IdrsProgressWindow.Instance.Set(index);
				}
				catch (Exception)
				{
					if (managedBatch != null)
					{
						localService.TryUnlockBatch(managedBatch, false);
					}
					throw;
				}
				finally
				{
					Storage.Save(root, Project.Current.Cache);
					HideModalProgress();
					StartDataUpdate();
				}
				if (batchNode != null)
				{
					base.Dispatcher.Invoke(delegate
					{
						Goto(batchNode, false);
						Focus();
						CommandManager.InvalidateRequerySuggested();
					});
				}
			});
			task.ContinueWith(EndTask, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);
			task.Start();
		}

		/// <summary>
		/// Checks in nodes sorted by their third item; the second item is not read here. Only the
		/// first node decides the dialog: scan arguments on it lead to the configure variant and a
		/// BatchConfigure call for that batch, otherwise the plain save or cancel prompt.
		/// </summary>
		private void DoCheckIn(Tuple<Node, bool, long>[] items)
		{
			Tuple<Node, bool, long>[] orderedItems = items.OrderBy((Tuple<Node, bool, long> i) => i.Item3).ToArray();
			ManagedProject project = ManagedProjectServiceFacade.ManagedProject;
			IManagedProjectService local = ManagedProjectServiceFacade.LocalService;
			local.InitCancel();
			IdrsProgressWindow.Show(LocalizeDictionary.GetString("Uploading"), LocalizeDictionary.GetString("Preparing"), ManagedProjectServiceFacade.CancelBatchCheckIn);
			ShowModalProgress();
			StopDataUpdate(false);
			Task task = new Task(delegate
			{
				Tuple<Node, bool, long> tuple = null;
				bool checkedIn = false;
				try
				{
					string activityName;
					ScanArguments scanArguments = InformationControl.ScanArguments(orderedItems[0].Item1, out activityName);
					bool save;
					InformationSaveOptions saveOption;
					if (scanArguments != null)
					{
						tuple = orderedItems[0];
						save = InformationControl.ShowSaveCancelConfigure(ref scanArguments, activityName, tuple.Item1.Text, out saveOption);
						local.BatchConfigure(tuple.Item1.GetBatch().Guid, scanArguments, tuple.Item3);
					}
					else
					{
						save = InformationControl.ShowSaveCancel(orderedItems[0].Item1, out saveOption);
					}
					// Cancelling unlocks every batch and uploads nothing.
					if (!save)
					{
						Tuple<Node, bool, long>[] array = orderedItems;
						for (int i = 0; i < array.Length; i++)
						{
							Tuple<Node, bool, long> item = array[i];
							local.TryUnlockBatch(item.Item1.GetBatch());
						}
					}
					else
					{
						// Modified information, if any, adds one step to the progress extent.
						// Three items plus a stream give 4, though index only reaches 3.
						MemStream memStream = InformationControl.GetModified();
						int index = 0;
						int extent = orderedItems.Length;
						if (memStream != null)
						{
							extent++;
						}
						IdrsProgressWindow.Instance.Reset(extent);
						IdrsProgressWindow.Instance.SetMessage(LocalizeDictionary.GetString("Uploading"));
						Guid userGuid = ProjectManager.CurrentUser.Id;
						// After a scan configure, each batch is checked in without the stream and
						// the scan is finished. Otherwise changes are applied and the stream is
						// sent with every batch. The Resend option becomes the service's boolean
						// flag.
						if (scanArguments != null)
						{
							Tuple<Node, bool, long>[] array2 = orderedItems;
							for (int i = 0; i < array2.Length; i++)
							{
								Tuple<Node, bool, long> item = array2[i];
								Task checkInTask = local.BatchCheckIn(project.Id, item.Item1.GetBatch().Guid, item.Item3, saveOption == InformationSaveOptions.Resend, null);
								checkInTask.RunSynchronously();
								InformationControl.FinishScan();
								IdrsProgressWindow.Instance.Set(index++);
								checkedIn = true;
							}
						}
						else
						{
							Tuple<Node, bool, long>[] array2 = orderedItems;
							for (int i = 0; i < array2.Length; i++)
							{
								Tuple<Node, bool, long> item = array2[i];
								IdrsProgressWindow.Instance.Set(index++);
								IdrsProgressWindow.Instance.SetMessage(item.Item1.Text);
								InformationControl.ApplyChanges();
								Task checkInTask = local.BatchCheckIn(project.Id, item.Item1.GetBatch().Guid, item.Item3, saveOption == InformationSaveOptions.Resend, memStream);
								checkInTask.RunSynchronously();
								checkedIn = true;
							}
						}
						IdrsProgressWindow.Instance.Set(index);
						// The last batch is kept for the status bar and is excluded from unlocking
						// if a later step throws.
						tuple = orderedItems[orderedItems.Length - 1];
					}
				}
				catch (Exception)
				{
					// Unlocks every item except the one held in tuple: none is excluded while
					// tuple is still null, the first item after a scan configure, and the last
					// after all uploads.
					Tuple<Node, bool, long>[] array2 = orderedItems;
					foreach (Tuple<Node, bool, long> item in array2)
					{
						if (item.Item1 != tuple?.Item1)
						{
							local.TryUnlockBatch(item.Item1.GetBatch());
						}
					}
					throw;
				}
				finally
				{
					Storage.Save(root, Project.Current.Cache);
					HideModalProgress();
					StartDataUpdate();
				}
				// The status bar is updated only when at least one check-in ran.
				if (checkedIn)
				{
					statusBarUserActivityInfo.UpdateInfo(tuple.Item1);
					CommandManager.InvalidateRequerySuggested();
				}
			});
			task.ContinueWith(EndTask, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);
			task.Start();
		}

		/// <summary>
		/// Discards by checking each batch in, oldest Item2 first, with the flag true and no
		/// stream. On failure every batch except the first is unlocked.
		/// </summary>
		private void DoDiscard(Tuple<Node, long>[] items)
		{
			Tuple<Node, long>[] orderedItems = items.OrderBy((Tuple<Node, long> i) => i.Item2).ToArray();
			ManagedProject project = ManagedProjectServiceFacade.ManagedProject;
			IManagedProjectService local = ManagedProjectServiceFacade.LocalService;
			local.InitCancel();
			IdrsProgressWindow.Show(LocalizeDictionary.GetString("Discard"), LocalizeDictionary.GetString("Preparing"), ManagedProjectServiceFacade.CancelBatchCheckIn);
			ShowModalProgress();
			StopDataUpdate(false);
			Task task = new Task(delegate
			{
				Tuple<Node, long> tuple = orderedItems[0];
				try
				{
					Tuple<Node, long>[] array = orderedItems;
					for (int i = 0; i < array.Length; i++)
					{
						Tuple<Node, long> item = array[i];
						Task checkInTask = local.BatchCheckIn(project.Id, item.Item1.GetBatch().Guid, item.Item2, true, null);
						checkInTask.RunSynchronously();
					}
				}
				catch (Exception)
				{
					Tuple<Node, long>[] array = orderedItems;
					foreach (Tuple<Node, long> item in array)
					{
						if (item.Item1 != tuple.Item1)
						{
							local.TryUnlockBatch(item.Item1.GetBatch());
						}
					}
					throw;
				}
				finally
				{
					Storage.Save(root, Project.Current.Cache);
					HideModalProgress();
					StartDataUpdate();
				}
			});
			task.ContinueWith(EndTask, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);
			task.Start();
		}

		/// <summary>
		/// Removes the batch node from the tree and deletes the batch on the service only if it can
		/// be locked. It then shows a neighbour: the next sibling, else the previous one, else the
		/// parent.
		/// </summary>
		private void OnDeleteBatch(ManagedBatch managedBatch)
		{
			if (managedBatch == null)
			{
				return;
			}
			IManagedProjectService localService = ManagedProjectServiceFacade.LocalService;
			Node nextNode = null;
			Node batchNode = root.Find(managedBatch.Id);
			if (batchNode != null)
			{
				nextNode = (batchNode.GetNextSibling() ?? batchNode.GetPrevSibling() ?? batchNode.RealParent);
				// isDeleting is true only while Delete runs.
				isDeleting = true;
				Delete(true, true, false, new Node[] { batchNode });
				isDeleting = false;
			}
			if (localService.TryLockBatch(managedBatch))
			{
				localService.DeleteManagedBatch(managedBatch.Id).RunSynchronously();
			}
			if (nextNode != null)
			{
				Show(nextNode, bwd: true);
			}
		}

		/// <summary>
		/// Acts only when command-line options request a scan, and re-posts itself to the UI thread
		/// when called from another thread.
		/// </summary>
		private void CreateAndScan()
		{
			if (cmdOptions == null || !cmdOptions.Scan)
			{
				return;
			}
			if (!base.Dispatcher.CheckAccess())
			{
				base.Dispatcher.BeginInvoke(new Action(CreateAndScan));
				return;
			}
			if (cmdOptions.NewBatch)
			{
				OnCreate(ItemType.Batch);
			}
			else if (cmdOptions.NewDocument)
			{
				OnCreate(ItemType.Document);
			}
			// The project's input type is kept and restored after the scan, so a folder import
			// changes it for this one scan only.
			InputType inputType = Project.Current.InputType;
			if (!string.IsNullOrEmpty(cmdOptions.FromFolder))
			{
				// Folder import switches to file input that deletes files after reading, runs
				// without prompting, sorts by name ascending and takes the folder as a quoted
				// string expression.
				Project.Current.InputType = new InputType("InputFile", "IRIScanPro5InputFile", "IRIScanPro5InputFile");
				InputFileSettings inputFileSettings = Project.Current.InputType.Settings as InputFileSettings;
				inputFileSettings.DeleteAfter = true;
				inputFileSettings.IsInteractive = false;
				inputFileSettings.Sorting = SortMode.SortByNameAscending;
				inputFileSettings.Filepath.Expression = "\"" + cmdOptions.FromFolder + "\"";
			}
			Scan();
			// Options are cleared so a later call does not scan again.
			cmdOptions.Clear();
			Project.Current.InputType = inputType;
		}

		/// <summary>
		/// Opens the project, then loads it on a task with two continuations. One runs on success,
		/// finishing the load and any pending command-line scan. The other runs on failure and
		/// passes the fault to EndTask. Both hide the progress.
		/// </summary>
		private async void LoadManagedProject(Guid projectId, string projectName)
		{
			if (!ManagedProjectServiceFacade.OpenProject(projectId, projectName, false))
			{
				MenuOpenProjects(true);
				return;
			}
			ManagedProjectServiceFacade.InitCancel();
			IsLoadingProject = true;
			ShowOpeningProgress();
			Task<Project> getProjectTask = ManagedProjectServiceFacade.LoadProject();
			Task tContinued = getProjectTask.ContinueWith(delegate(Task<Project> t)
			{
				ManagedProjectServiceFacade.EndLoadProject();
				if (t.Result == null)
				{
					MenuOpenProjects(true);
					IsLoadingProject = false;
					HideModalProgress();
					// A null result raises the loading error on the UI thread through the
					// Dispatcher.
					Application.Current.Dispatcher.Invoke(() => throw new Exception(LocalizeDictionary.GetString("LoadingProjectError")));
				}
				OnFinishLoading(t.Result);
				IsLoadingProject = false;
				HideModalProgress();
				CreateAndScan();
			}, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled);
			Task tContinued2 = getProjectTask.ContinueWith(delegate(Task<Project> t)
			{
				EndTask(t);
				IsLoadingProject = false;
				HideModalProgress();
			}, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);
			getProjectTask.Start();
			// At least one of the two continuations ends cancelled, because its condition does not
			// match, and awaiting it throws. The empty catches absorb that, as well as the load
			// fault that EndTask already receives.
			try
			{
				await getProjectTask;
				await tContinued;
			}
			catch (Exception)
			{
			}
			try
			{
				await getProjectTask;
				await tContinued2;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns false without changes when the project lock fails; otherwise deletes the project
		/// with data updates paused.
		/// </summary>
		private bool DeleteManagedProject(Guid projectId, string projectName)
		{
			if (!ManagedProjectServiceFacade.LockProject(projectId, projectName))
			{
				return false;
			}
			StopDataUpdate(sync: false);
			ManagedProjectServiceFacade.ProjectDeleteSync(projectId);
			StartDataUpdate();
			return true;
		}

		/// <summary>
		/// For a shared managed project, a fresh shared copy is loaded from the same file, given
		/// this project's input types, current input type and batch and document counters, and
		/// saved instead. For other managed projects, the managed activities are cloned into the
		/// project first.
		/// </summary>
		private void SaveProject(Project project)
		{
			if (project == null)
			{
				return;
			}
			GlobalContext.SendEvent("scanConfigure", true);
			ManagedProject managedProject = ManagedProjectServiceFacade.ManagedProject;
			if (managedProject != null)
			{
				if (managedProject.ShareProject)
				{
					Project sharedProject = new Project(null, isShared: true)
					{
						FilePath = project.FilePath
					};
					sharedProject.Load(true);
					sharedProject.InputTypes.Clear();
					foreach (InputType inputType in project.InputTypes)
					{
						sharedProject.InputTypes.Add(inputType);
					}
					sharedProject.InputType = project.InputType;
					sharedProject.BatchCounterValue = project.BatchCounterValue;
					sharedProject.DocumentCounterValue = project.DocumentCounterValue;
					project = sharedProject;
				}
				else
				{
					project.Activities = managedProject.Activities.Clone();
				}
			}
			// EndEdit commits pending edits before saving; the undo history is cleared once the
			// project and tree are stored.
			EndEdit();
			project.Save();
			Storage.Save(root, project.Cache);
			UndoManager.Clear();
			SaveProject(project, managedProject, sync: false);
		}
	}
}
