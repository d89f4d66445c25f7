/*
 * Runs the main window's processing, printing, rescan, create, rename, select-all and delete
 * commands. Printing, rescans and other runs hand an ExecutionContext to Processing on a worker
 * thread. Delete operations are finished there and passed to FinalizeDelete on the dispatcher.
 * Flow runs go through Execute, and a finally block then queues OnFinishProcessing back on the UI
 * thread. That method resets the shared flags (isPrinting, hasError, isStopping, processThread,
 * processingFlow), updates managed batch statuses, writes a report and refreshes selection and
 * commands. The create commands share GetInsertPoint, which decides both whether creation is
 * allowed and where the new node goes.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls.Ribbon;
using WPFLocalizeExtension.Engine;

using IPSxCore;
using RenvaVel;
using IPSxDesigner;
using DraneTia;
using SydaDor;

using IPSx.Api;

using CMessageBox = RenvaVel.CMessageBox;
using ExecutionContext = SydaDor.ExecutionContext;
using Image = System.Windows.Controls.Image;
using IPSxEntity = IPSxCore.Item;
using Menu = System.Windows.Controls.Menu;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Task = System.Threading.Tasks.Task;
using TreeView = IPSxDesigner.TreeView;

namespace IPSxRibbon
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : IProgressListener, IApplication, IEventListener, System.ComponentModel.INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
	{
		#region Processing

		/// <summary>
		/// Runs on the dispatcher after a worker finishes. If export nodes are pending and the
		/// final pass has not run, it sets _final, exports them and returns, skipping all cleanup
		/// in that call. The cleanup below runs only on a call made once _final is set or _nodes is
		/// null.
		/// </summary>
		private void OnFinishProcessing()
		{
			if (!_final && _nodes != null) {
				_final = true;
				PrivateExport(_nodes, true);
				_nodes.Clear();
				return;
			}
			
			// Turns field validation and input back on and re-enables the designer button before
			// the progress window closes.
			Field.IsIgnoringValidation = false;
			FieldsetUI.IsInputDisabled = false;

			btnDesigner.IsEnabled = true;

			// Dropping the reference marks that no worker thread is running.
			processThread = null;

			IdrsProgressWindow.Close();

			if (GlobalContext.Instance != null) {
				GlobalContext.Instance.IsScanning = false;
				GlobalContext.Instance.IsExporting = false;
			}

			if (isRescanning) {
				Tree.Update();
				List.Update();
			}

			Node selectNode = null;
			var project = Project.Current;
			// Batch bookkeeping applies only to scan and export runs, not printing. Each batch
			// node with a managed batch is either deleted or has its managed status updated.
			if (!isPrinting && nodesToProcess != null && nodesToProcess.Any()) {
				foreach (var node in nodesToProcess) {
					if (node.Item.Type == ItemType.Batch) {
						var batch = GetManagedBatch(node);
						if (batch != null) {
							// True only when the batch and every child are exported. For example,
							// a batch with three pages, one of them not exported, gives false. A
							// null Children list also gives false.
							var deleteAllPages = node.IsExported && node.Children != null &&
							                     node.Children.All(n => n.IsExported);
							var deletePages = project.DeleteBatchOnExport ||
							                  SystemVariables.DeleteBatchOnExport;
							// Deletion needs a run that is neither a rescan nor stopped, a
							// delete-on-export setting from the project or the system, and either
							// all pages exported or no error. So a run with errors still deletes a
							// batch whose pages were all exported.
							if (!isRescanning && !isStopping && deletePages && (deleteAllPages || !hasError)) {
								// The flag is raised only for the duration of the local Delete
								// call.
								isDeleting = true;
								Delete(true, true, false, new[] { node });
								isDeleting = false;

								// The server-side delete runs only if the batch lock is obtained.
								// Otherwise the local node is gone but the managed batch stays.
								if (ManagedProjectServiceFacade.TryLockBatch(batch)) {
									ManagedProjectServiceFacade.BatchDeleteSync(batch.Id);
								}
								// Selection moves to the next sibling, else the previous one, else
								// the parent. It is shown after cleanup, near the end.
								selectNode = node.GetNextSibling() ?? node.GetPrevSibling() ?? node.RealParent;
							}
							else {
								// Defaults to Suspended with the localized "Error" message. These
								// are kept whenever hasError is set.
								ActivityStatus status = ActivityStatus.Suspended;
								var errorMsg = LocalizeDictionary.GetString("Error");
								// A clean rescan passes the Capture activity with "Finish". If the
								// batch's next activity is manual and authorized, the batch is
								// then set to Waiting for it.
								if (isRescanning) {
									if (!isStopping && !hasError) {
										ManagedProjectServiceFacade.UpdateManagedBatch(batch, ActivityStatus.Pass,
											ProjectManager.CurrentUser.Id, LocalizeDictionary.GetString("Finish"), "Capture");
										var nextActivity = batch.NextActivity;
										if (nextActivity != null && nextActivity.IsManual &&
										    nextActivity.IsAuthorized) {
											ManagedProjectServiceFacade.UpdateManagedBatch(batch,
												ActivityStatus.Waiting, ProjectManager.CurrentUser.Id, "", true);
										}
									}
									else {
										// A rescan that was stopped without error becomes Waiting
										// with "Stopped". One with an error stays Suspended with
										// "Error".
										if (!hasError) {
											status = ActivityStatus.Waiting;
											errorMsg = LocalizeDictionary.GetString("Stopped");
										}
										ManagedProjectServiceFacade.UpdateManagedBatch(batch, status,
											ProjectManager.CurrentUser.Id, errorMsg, "Capture");
									}
								}
								else {
									// Outside a rescan with no error: an exported batch gets Pass
									// with "Finish", an unexported one gets Waiting with an empty
									// message. With an error it stays Suspended. This overload
									// passes false instead of an activity name.
									if (!hasError) {
										if (node.IsExported) {
											status = ActivityStatus.Pass;
											errorMsg = LocalizeDictionary.GetString("Finish");
										}
										else {
											status = ActivityStatus.Waiting;
											errorMsg = "";
										}
									}

									ManagedProjectServiceFacade.UpdateManagedBatch(batch, status,
										ProjectManager.CurrentUser.Id, errorMsg, false);
								}
							}
						}
					}
				}

				// Clearing the list keeps the next run from handling these nodes again.
				nodesToProcess.Clear();
			}

			if (!isPrinting) {
				// The HTML report is written into the project folder after every non-printing run,
				// including stopped or failed ones.
				processingFlow.GlobalContext.GenerateReport(SydaDor.Project.Current.Path + @"\export.html");
			}

			// Batch errors, the optional summary dialog and the saved-page count appear only for a
			// clean, unstopped export that is not a rescan.
			if (!isPrinting && !isRescanning && !isStopping && !hasError) {
				ShowBatchErrors();

				if (ShowExportSummary)
					SummaryControl.ShowDialog(processingFlow.Summary, this, null, null, false);

				UserSettings.Current.AddExportedPages(processingFlow.Summary.SavedPages);
				
			}

			// Clears the project flows and drops both flow references so the next run starts from
			// a new flow.
			project?.ClearFlows();
			processingFlow = null;
			_flow = null;

			isPrinting = false;
			IsScanning = false;

			if (selectNode != null) {
				Show(selectNode, true, true, false, true);
			}
			CommandManager.InvalidateRequerySuggested();
			UpdatePermissions();
			UpdateCommands();
			// After the final pass the pending export list is cleared again. _final itself is not
			// reset here.
			if (_final) {
				_nodes?.Clear();
			}

			// isRescanning decides which finished event the scripts receive.
			SendEvent(isRescanning ? ScriptEvent.RescanFinished : ScriptEvent.ProcessingFinished);
		}

		/// <summary>
		/// Worker thread entry point. The parameter is expected to be an ExecutionContext.
		/// </summary>
		private void Processing(object parameter)
		{
			var ctx = parameter as ExecutionContext;

			// Builds one ChangeCollection with a HardDeleteChange per input. Virtual deletes wire
			// managed delete and restore handlers into each change. Physical deletes pass no
			// handler.
			if (ctx.Operation == ScanOperation.PhysicalDelete || ctx.Operation == ScanOperation.VirtualDelete) {
				var changes = new ChangeCollection(0);
				IdrsProgressWindow.Instance.Start(LocalizeDictionary.GetString("Preparing"), ctx.Inputs.Count());
				foreach (var input in ctx.Inputs) {
					// Each input leaves the node selection before its change is built.
					NodeSelection.Remove(input);
					HardDeleteChange change;
					if (ctx.Operation == ScanOperation.VirtualDelete) {
						change = new HardDeleteChange(input, delete_ManagedDeleting);
						change.Restored += delete_ManagedRestored;
					}
					else {
						change = new HardDeleteChange(input, null);
					}

					// Scripts get the deleting event for documents, batches and folders before any
					// change is applied. Other item types send none.
					if (input.Type == ItemType.Document)
						Core.SendEvent(input, ScriptEvent.DocumentDeleting);
					else if (input.Type == ItemType.Batch)
						Core.SendEvent(input, ScriptEvent.BatchDeleting);
					else if (input.Type == ItemType.Folder)
						Core.SendEvent(input, ScriptEvent.FolderDeleting);

					change.Output = ctx.Output;
					changes.Add(change);
				}

				// All changes are registered with the undo manager as one collection before any is
				// applied.
				UndoManager.Add(changes);

				// The progress index starts at 0, so three changes report 0, 1 and 2, each just
				// before its Redo.
				var i = 0;
				foreach (var change in changes) {
					IdrsProgressWindow.Instance.Set(i++);
					IdrsProgressWindow.Instance.SetMessage(change.Description);
					change.Redo();
				}

				// Finalization is queued on the dispatcher. Delete runs return here and never
				// reach OnFinishProcessing.
				Dispatcher.BeginInvoke(new Action(()=> {FinalizeDelete(ctx);}));
				return;
			}

			// Stored so OnFinishProcessing can read the flow's summary and global context.
			processingFlow = ctx.Flow;

			ScanningContext scanningContext = null;
			// A scanning context exists only when the flow holds an ImageProcessing plugin. The
			// finally block stops it.
			if (processingFlow.FindByCategory("ImageProcessing") != null) {
				scanningContext = Node.NewScanningContext();
			}
			
			// Reset before each run so an earlier failure does not carry over.
			hasError = false;
			try {
				// Only non-rescan runs raise the exporting flag. OnFinishProcessing clears both
				// flags.
				if (!ctx.IsRescanning) {
					GlobalContext.Instance.IsExporting = true;
					
				}

				if (Project.Current != null) {
					GlobalContext.Instance.ResetExportFlag = Project.Current.ResetExportFlag;
				}

				Execute(ctx);
			}
			finally {
				scanningContext?.Stop();
				// Being in finally, the completion callback is queued even when Execute throws.
				Dispatcher.BeginInvoke(new Action(OnFinishProcessing));
			}
		}

		private void OnStop(object sender, ExecutedRoutedEventArgs e)
		{
			OnCancel();
		}

		/// <summary>
		/// Returns false for null settings, an unknown plugin factory, or an exception from
		/// Configure, which is logged and reported with the settings name. Otherwise it returns the
		/// plugin's own result.
		/// </summary>
		private bool EditSettings(Settings settings)
		{
		    if (settings == null)
		        return false;

			var plugin = PluginManager.GetPlugin(settings.Factory);
			if (plugin == null)
				return false;
           
            var success = false;
            try
            {
                success = plugin.Configure(this, settings);
            }
            catch (Exception exception)
            {
                Log.TraceException(exception);
                MessageBox.Show(string.Format(LocalizeDictionary.GetString("ConfigSettingsError"), settings.Name));
            }

			return success;
        }

	    private void OnScannerSelect(object sender, ExecutedRoutedEventArgs e)
		{
			// Only scanner input settings get the selection UI, opened with the "Select"
			// parameter.
			if (SydaDor.Project.Current.InputType.Settings is InputScanSettings) {
				ShowUserInterface("Select");
			}
		}

		private bool CheckProject()
		{
			if (Project.Current != null)
				return true;

			MessageBox.Show(LocalizeDictionary.GetString("LoadProjectError"));
			return false;
		}

		private void ScannerSettingsCmd_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (SydaDor.Project.Current == null) {
				MessageBox.Show(LocalizeDictionary.GetString("LoadProjectError"));
				return;
			}
			// For this assembly name the edit uses InputTypeSettingsControl. All others use the
			// generic settings dialog. Both edit a clone, so a cancelled dialog leaves the live
			// settings untouched.
			if (SystemVariables.AssemblyName == "VelvaNia File") {
				var inputType = SydaDor.Project.Current.InputType;
				var settings = inputType.Settings.Clone() as Settings;
				if (settings == null)
					return;
				FrameworkElement userInterface = settings.CreateUserInterface(null);
				var result = InputTypeSettingsControl.ShowDialog(userInterface, null);
				if (result != true)
					return;
				// The old settings are cleaned up before the clone replaces them. Setting
				// InputType to null first makes the next assignment a real change of value, not a
				// reassignment of the same object.
				inputType.Settings.Cleanup();
				inputType.Settings = settings;
				SydaDor.Project.Current.InputType = null;
				SydaDor.Project.Current.InputType = inputType;
				SaveProject(SydaDor.Project.Current);

			}
			else {
				ShowInputUserInterface();
			}
		}

		/// <summary>
		/// Edits a clone in a fixed 500-wide, non-resizable dialog sized to its content's height.
		/// Only a true result commits, cleans up the old settings and saves the project.
		/// </summary>
		private void ShowUserInterface(object parameter = null, bool hasCancel = true)
		{
			var inputType = SydaDor.Project.Current.InputType;
			var settings = inputType.Settings.Clone() as Settings;
			if (settings == null)
				return;
			var userInterface = settings.CreateUserInterface(parameter);

			var contentDialog = new ContentDialog(userInterface, LocalizeDictionary.GetString("Settings"),
				ScrollBarVisibility.Auto, ScrollBarVisibility.Auto, true, true, hasCancel, false, null, true) { SizeToContent = SizeToContent.Height, Width = 500.0, Owner = this, ResizeMode = ResizeMode.NoResize };

			var result = contentDialog.ShowDialog();
			if (result != true)
				return;

			inputType.Settings.Cleanup();
			inputType.Settings = settings;
			SydaDor.Project.Current.InputType = null;
			SydaDor.Project.Current.InputType = inputType;
			SaveProject(SydaDor.Project.Current);
		}

		private void ShowInputUserInterface(object parameter = null)
		{
			if (SydaDor.Project.Current == null) {
				MessageBox.Show(LocalizeDictionary.GetString("LoadProjectError"));
				return;
			}

			ShowUserInterface(parameter);
		}

		/// <summary>
		/// Marks scanning, records the UTC start time and runs the flow in rescan mode.
		/// </summary>
		private void Rescan(DataFlow flow)
		{
			IsScanning = true;
			_startRescan = DateTime.UtcNow;
			Process(flow, true);
		}

		/// <summary>
		/// A DataFlow parameter is rescanned directly, and a string goes to the path overload.
		/// Otherwise the project's data flow is regenerated. Generation errors are shown and stop
		/// the rescan, else its first scanning flow is kept in _flow, which OnFinishProcessing
		/// clears.
		/// </summary>
		private void Rescan(object parameter)
		{
			var flow = parameter as DataFlow;
			if (flow != null) {
				Rescan(flow);
				return;
			}

			var path = parameter as string;
			if (path != null) {
				Rescan(path);
				return;
			}

			var project = SydaDor.Project.Current;
			if (project == null)
				return;

			project.GenerateDataFlow();
			if (project.Errors.Count > 0) {
				SummaryControl.ShowErrors(project, this, null, null);
				return;
			}

			_flow = project.Scanning.First();
			Rescan(_flow);
		}

		private void OnRescan(object o, ExecutedRoutedEventArgs e)
		{
			// Does nothing unless rescan is enabled. Otherwise it asks for confirmation with Yes
			// as the default, and clears the image view before starting.
			if (!SystemVariables.ShowRescan) return;

			var title = LocalizeDictionary.GetString("RescanConfirmationTitle");
			var message = LocalizeDictionary.GetString("RescanConfirmationMessage");
			var box = new CMessageBox(eMessageBoxButton.YesNo, eMessageBoxImage.Question, message, title,
				eMessageBoxResult.Yes);

			box.ShowDialog();
			if (box.GetResult() != eMessageBoxResult.Yes)
				return;

			ImageView.Set(null, null, false, true);
			Rescan(e.Parameter);
		}

		private void CanPrint(object sender, CanExecuteRoutedEventArgs e)
		{
			// Printing is allowed only in navigation mode, with a selected non-root folder or
			// document.
			if (SydaDor.Project.Current == null || !IsInNavigationMode) {
				e.CanExecute = false;
				return;
			}
			var node = SelectedItem;
			e.CanExecute = node != null && !node.IsRoot && node.IsFolderOrDocument;
		}

		private void OnPrint(object sender, ExecutedRoutedEventArgs e)
		{
			CloseApplicationMenu();
			ProcessPrinting(SelectedItem, false);
		}

		private void OnPrintPreview(object sender, ExecutedRoutedEventArgs e)
		{
			CloseApplicationMenu();
			ProcessPrinting(SelectedItem, true);
		}

		/// <summary>
		/// Builds a throwaway flow: an input storage plugin followed by a printer output plugin. A
		/// missing factory for either one ends silently with nothing printed.
		/// </summary>
		private void ProcessPrinting(Node root, bool showPreview)
		{
			var flow = new DataFlow("Printing Flow", false);

			var factory = PluginManager.GetFactory("InputStorage");

			if (factory == null)
				return;

			var settings = factory.CreateSettings();
			if (settings != null)
				flow.AddPlugin(settings);

			factory = PluginManager.GetFactory("OutputPrinter");
			if (factory == null)
				return;

			settings = flow.Find(typeof (OutputPrinterSettings));
			if (settings == null) {
				factory = PluginManager.GetFactory("OutputPrinter");
				if (factory == null)
					return;

				settings = factory.CreateSettings();

				// The printer is the one last chosen in this session (see
				// printer_PropertyChanged), else the user's saved printer, else the system
				// default.
				if (!string.IsNullOrEmpty(selectedPrinter)) {
					settings.SetOption("PrinterName", selectedPrinter);
				}
				else {
					var printerName = UserSettings.Current.PrinterName;
					if (string.IsNullOrEmpty(printerName)) {
						(settings as OutputPrinterSettings).SetDefaultPrinter();
					}
					else {
						settings.SetOption("PrinterName", printerName);
					}
				}

				settings.PropertyChanged += printer_PropertyChanged;
			}

			// A real print must be confirmed in the printer setup dialog. A preview skips it.
			if (!showPreview) {
				if (OutputPrinter.OutputPrinterSetupControl.ShowDialog(settings as OutputPrinterSettings) != true)
					return;
			}

			// Options are passed as strings, such as "False" for IsExporting.
			settings.SetOption("IsExporting", bool.FalseString);

			settings.SetOption("ShowPreview", showPreview.ToString());
			settings.SetOption("PrintScaling", UserSettings.Current.PrintScaling.ToString());

			flow.AddPlugin(settings);

			// Flags, the abort event and progress are reset before the worker starts. The progress
			// window's cancel routes to OnCancel.
			isPrinting = true;
			hasError = false;
			isStopping = false;
			AbortEvent.Reset();
			Progress.Reset(ProgressPhase.Prepare);

			IdrsProgressWindow.Show(LocalizeDictionary.GetString("Printing"), LocalizeDictionary.GetString("Preparing"), OnCancel, null, 100, true, false);
			processThread = new Thread(Processing) {Name = "Printing"};
			// WPF requires an STA thread for any UI objects the printing thread creates.
			processThread.SetApartmentState(ApartmentState.STA);
			processThread.Start(new ExecutionContext(flow, root, null, null, false, false, false, ScanOperation.None, uint.MaxValue));
		}

		void printer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Remembers a printer change so later prints in this session reuse it.
			if (sender is OutputPrinterSettings && e.PropertyName.Equals("PrinterName")) {
				selectedPrinter = (sender as OutputPrinterSettings).PrinterName;
			}
		}

		private void OnCancelPrint(object sender, ExecutedRoutedEventArgs e)
		{
		}

		/// <summary>
		/// Deletes every file in the scanning folder on a background task unless the project
		/// parameter is "No". Any exception, including one from a missing project, is swallowed.
		/// </summary>
		private void CleanTemporaryScanFolder()
		{
			var task = new Task(() => {
				try {
					var value = Project.Current.GetParameter("CleanTemporaryScanFolder");
					if(value == "No")
						return;
					var files = Directory.EnumerateFiles(SystemVariables.GetScanningDir());
					if (!files.Any())
						return;

					foreach (var file in files) {
						FileIO.TryDelete(file);
					}
				}
				catch {
				}
			});
			task.Start();
		}

		#endregion

		public bool CanDeleteImages { get; set; }

		#region Create

		/// <summary>
		/// False while a creation is running, when not ready, without create permission or in
		/// design mode. Otherwise GetInsertPoint decides. The resolved type is discarded, since the
		/// argument is a copy.
		/// </summary>
		private bool CanCreate(ItemType type)
		{
			if (isCreating || !IsReady() || !CreatePermission || IsInDesignMode) {
				return false;
			}

			Node node;
			int index;
			return GetInsertPoint(ref type, out node, out index);
		}

		#endregion

		#region Select All

		private void HasClipboard(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _clipboard != null;
		}

		private void CanCopy(object sender, CanExecuteRoutedEventArgs e)
		{
			// Returning without setting CanExecute leaves the command disabled.
			if (!IsReady() || !CopyPermission) {
				return;
			}

			// For this assembly name, copy is disabled while the app info menu is visible.
			if (SystemVariables.AssemblyName == "VelvaNia File" && mnAppInfo.IsVisible)
				return;

			if (Equals(e.Source, ImageViewer)) {
				e.CanExecute = ImageViewer.HasImage;
			}
			else if (IsInDesignMode) {
				// In design mode the first selected project tree node picks which list's selection
				// enables copy.
				if (DesignerHelper.ProjectTree.SelectedItems.Any()) {
					var node = DesignerHelper.ProjectTree.SelectedItems.First();

					if (node is ImageDefinitionCollection && SampleListControl.CurrentListView != null) {
						e.CanExecute = SampleListControl.CurrentListView.SelectedItems.Count > 0;

					}
					else if (node is BatchFieldsDefinition) {
						e.CanExecute = FieldDescriptorCollectionControl.CurrentListView != null &&
						               FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;

					}
					else if (node is BatchDefinitionCollection && BatchDefinitionsProperties.CurrentListView != null) {
						e.CanExecute = BatchDefinitionsProperties.CurrentListView.SelectedItems.Count > 0;

					}
					else if (node is DocumentFieldsDefinition) {
						e.CanExecute = FieldDescriptorCollectionControl.CurrentListView != null &&
						               FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;

					}
					else if (node is DocumentDefinitionCollection &&
					         DocumentDefinitionsProperties.CurrentListView != null) {
						e.CanExecute = DocumentDefinitionsProperties.CurrentListView.SelectedItems.Count > 0;

					}
					else if (node is PageDefinitionCollection && PagesProperties.CurrentListView != null) {
						e.CanExecute = PagesProperties.CurrentListView.SelectedItems.Count > 0;

					}
					else if (node is OutputTypeCollection && OutputTypesControl.CurrentListView != null) {
						e.CanExecute = OutputTypesControl.CurrentListView.SelectedItems.Count > 0;
					}
					else if (node is FieldDescriptorCollection && FieldDescriptorCollectionControl.CurrentListView != null) {
						e.CanExecute = FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;
					}
					else if (node is DataSourceTypeCollection &&
					         DataSourceTypesProperties.CurrentListView != null) {
						e.CanExecute = DataSourceTypesProperties.CurrentListView.SelectedItems.Count > 0;

					}
					else if (node is ProjectParametersCollection &&
					         ProjectParametersControl.CurrentListView != null &&
					         ProjectParametersControl.CurrentListView.SelectedItems.Count > 0) {
						// A default project parameter anywhere in the selection keeps copy
						// disabled.
						foreach (ProjectParameter projectParameter in ProjectParametersControl.CurrentListView
							.SelectedItems) {
							if (projectParameter.IsDefault)
								return;
						}

						e.CanExecute = ProjectParametersControl.CurrentListView.SelectedItems.Count > 0;
					}
					else {
						SimpleClipBoard.Instance.CanCopy(sender, e);
					}
				}
				else {
					SimpleClipBoard.Instance.CanCopy(sender, e);
				}
			}
			else {
				e.CanExecute = SelectedItem != null;
			}
		}

		private static void CanSelectAll(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = NodeSelection.Nodes.Count > 0;
		}

		/// <summary>
		/// Selects every sibling of each selected node by collecting their distinct parents. With
		/// pages 2 and 5 of one document selected, all its pages become selected. The helper stays
		/// locked during the loop, and the tree and list refresh once afterwards.
		/// </summary>
		private void OnSelectAll(object sender, ExecutedRoutedEventArgs e)
		{
			Next.ItemHelper.Locked = true;
			var parentNodes = new List<Node>();
			foreach (var node in NodeSelection.Nodes) {
				var parentNode = node.RealParent;
				if (parentNode != null && parentNode.Children != null && !parentNodes.Contains(parentNode))
					parentNodes.Add(parentNode);
			}
			foreach (var parentNode in parentNodes) {
				foreach (var node in parentNode.Children) {
					if (!node.IsSelected) {
						node.IsSelected = true;
						NodeSelection.Nodes.Add(node);
					}
				}
			}

			Next.ItemHelper.Locked = false;
			Tree.Update();
			List.Update();
		}
		#endregion

		#region Create

		/// <summary>
		/// Builds the node's children, expands and shows it, and raises BatchCreated or
		/// FolderCreated. Other types raise no event.
		/// </summary>
		private void OnCreate(Node node)
		{
			node.CreateChildren();
			node.IsExpanded = true;
			Show(node, true, true, true);
			if (node.Type == ItemType.Batch)
				SendEvent(ScriptEvent.BatchCreated);
			else if (node.Type == ItemType.Folder)
				SendEvent(ScriptEvent.FolderCreated);
		}

		/// <summary>
		/// Relies on enum order: a selection past Document cannot hold new items. Any resolves to
		/// Batch for a checked-in selection, else SubBatch with auto folders, else Folder. Root
		/// then forces Batch and SubBatch forces Folder. The same type inserts right after the
		/// selection, and Batch goes under root. A Folder from a document goes into its batch after
		/// the document's parent. Anything else becomes a child of the selection at index -1.
		/// </summary>
		private bool GetInsertPoint(ref ItemType type, out Node parent, out int index)
		{
			var selection = SelectedItem;
			parent = null;
			index = -1;
			if (selection != null) {
				var parentType = selection.Type;
				if (parentType > ItemType.Document)
					return false;

				if (type == ItemType.Any) {
					if (selection.IsCheckedIn)
						type = ItemType.Batch;
					else if (GlobalContext.AutoCreateFolder)
						type = ItemType.SubBatch;
					else
						type = ItemType.Folder;

					if (parentType == ItemType.Root) {
						type = ItemType.Batch;
					}
					else if (parentType == ItemType.SubBatch) {
						type = ItemType.Folder;
					}
				}

				if (type == parentType) {
					index = selection.Index + 1;
					parent = selection.RealParent;
				}
				else if (type == ItemType.Batch) {
					parent = root;
				}
				else if (type == ItemType.Folder && selection.Type == ItemType.Document) {
					parent = selection.GetParent(ItemType.Batch);
					index = selection.RealParent.Index + 1;
				}
				else {
					parent = selection;
				}

				// A checked-in batch accepts nothing new. Only a batch can be created, placed
				// under root instead.
				if (parent != null && parent.Type == ItemType.Batch && parent.IsCheckedIn) {
					if (type != ItemType.Batch) {
						return false;
					}
					parent = root;
				}
			}
			else {
				// With nothing selected, only a batch can be created, under root.
				parent = root;
				if (type == ItemType.Any) {
					type = ItemType.Batch;
				}

				if (type != ItemType.Batch) {
					return false;
				}
			}
			return true;
		}

		public void SetIsCreating(bool value)
		{
			isCreating = value;
		}

		/// <summary>
		/// isCreating blocks CanCreate for the whole call and is passed to FinalizeCreation as a
		/// setter. The entity gets a copy of the global variables. A silent call skips the dialog
		/// and never starts a scan. Otherwise scanning starts only for a confirmed batch with
		/// start-at-creation checked.
		/// </summary>
		private void OnCreate(ItemType type, bool silent = false)
		{
			isCreating = true;

			Node parent;
			int index;
			if (!GetInsertPoint(ref type, out parent, out index)) {
				isCreating = false;
				return;
			}

			GlobalContext.Instance.SetSystemVariables();
			var variables = new VariableCollection(GlobalContext.Instance.Variables);
			var entity = Folder.Create(parent, type, ref variables);
			var node = entity.Node;

			var success = silent ? (bool?) null : CreateFolderControl.ShowDialog(entity, null, null, null,
				WindowStartupLocation.CenterOwner, parent, variables);
			if (silent || success == true) {
				var startScan = false;
				if (type == ItemType.Batch && !silent) {
					startScan = CreateFolderControl.Current.IsStartScanAtCreationEnabled;
				}

				Project.Current.FinalizeCreation(node, SetIsCreating);
				parent.Insert(index, node, false);
				OnCreate(node);

				if (startScan) {
					Scan();
				}
			}

			isCreating = false;
		}
		#endregion

		#region Rename

		/// <summary>
		/// Batches can be renamed only when not checked in, folders always, and other types never.
		/// </summary>
		private void CanRename(object sender, CanExecuteRoutedEventArgs e)
		{
			if (!IsReady()) {
				return;
			}

			var selectedNode = SelectedItem;
			var canRename = false;
			if (selectedNode != null)
			{
				switch (selectedNode.Type)
				{
					case ItemType.Batch:
						canRename = !selectedNode.IsCheckedIn;
						break;
					case ItemType.Folder:
						canRename = true;
						break;
				}
			}

			e.CanExecute = canRename;
		}

		private void OnRename(object sender, ExecutedRoutedEventArgs e)
		{
			// Rename repeats the ShowRename check and also refuses in design mode.
			if (!SystemVariables.ShowRename) return;

			var node = SelectedItem;
			if(node == null)
				return;

			Rename(node);
		}

		private void Rename(Node node)
		{
			if (node == null || IsInDesignMode || !SystemVariables.ShowRename)
				return;
			node.StartRenaming(true);
		}
		#endregion

		#region Delete

		/// <summary>
		/// Design mode defers to CanDeleteInDesign, and a current zone always enables delete.
		/// Otherwise the node must be non-root, unlocked and unsealed, and samples need
		/// CanDeleteImages.
		/// </summary>
		private void CanDelete(object sender, CanExecuteRoutedEventArgs e)
		{
			if (!IsReady() || !DeletePermission) {
				return;
			}

			if (IsInDesignMode)
			{
				e.CanExecute = CanDeleteInDesign();
			}
			else if(GetCurrentZone() != null) {
				e.CanExecute = true;
			} else {
				var selectedNode = SelectedItem;
				e.CanExecute = IsReady() && selectedNode != null && !selectedNode.IsRoot &&
				               !selectedNode.IsLocked && !selectedNode.IsSealed &&
				               (CanDeleteImages || selectedNode.Type != ItemType.Sample);
			}
		}

		private void OnDelete(object sender, ExecutedRoutedEventArgs e)
		{
			// Delete is ignored while the file menu is open.
			if (isFileMenuOpened) {
				return;
			}

			if (IsInDesignMode) {
				DesignerDelete(sender, e);
			} else {
				Delete();
			}
		}
		#endregion
	}
}
