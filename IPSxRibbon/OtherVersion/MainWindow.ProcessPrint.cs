/*
 * Runs project nodes through a data flow on a background STA thread, then returns the window to
 * its idle state on the UI thread. Process loads a flow from a config file or takes a built one,
 * puts an InputStorage setting in front carrying the requested image stream, and reduces the
 * selection to distinct batches. It then marks managed batches as running and starts Processing
 * with an ExecutionContext. ProcessPrinting builds its own InputStorage-plus-OutputPrinter flow
 * and starts the same worker. Processing either applies hard-delete changes or executes the flow,
 * then posts OnFinishProcessing, which reads the shared fields hasError, isStopping, isRescanning
 * and isPrinting to set managed-batch statuses before resetting the run state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IPSx.Api;
using RenvaVel;
using RenvaVel.Object3D;
using IPSxCore;
using IPSxDesigner;
using IPSxDesigner.Commands;
using IPSxDesigner.General;
using IPSxDesigner.MultiCropping;
using IPSxDesigner.ProjectTreeItems;
using IPSxDesigner.Setup;
using IPSxDesigner.Timers;
using DraneTia;
using SydaDor;
using SydaDor.ActivityScheduler;
using SydaDor.Input;
using Microsoft.Windows.Controls.Ribbon;
using WPFLocalizeExtension.Engine;
using Node = IPSxCore.Node;
using ExecutionContext = SydaDor.ExecutionContext;

namespace IPSxRibbon;

public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
{
	private void Process(string file, bool isRescanning = false, string stream = null)
	{
		// The word "revert", in any letter case, is a command rather than a file name: it undoes
		// instead of loading a flow.
		if (file.Equals("revert", StringComparison.InvariantCultureIgnoreCase))
		{
			Revert();
			return;
		}
		// The flow keeps the name it was given; only the settings path is changed, so
		// "Invoice.xml" loads "Invoice.config", and a relative name is resolved through
		// Project.GetConfigPath.
		DataFlow dataFlow = new DataFlow(file);
		file = Path.ChangeExtension(file, ".config");
		if (!Path.IsPathRooted(file))
		{
			file = Project.GetConfigPath(file);
		}
		if (dataFlow.LoadSettings(file, validate: true))
		{
			Process(dataFlow, isRescanning, stream);
		}
		else
		{
			System.Windows.MessageBox.Show(LocalizeDictionary.GetString("CannotLoad") + file);
		}
	}

	private void Process(DataFlow flow, bool isRescanning, string stream, List<Node> nodes = null)
	{
		// The pre-flow script event fires before the checks below, so it is sent even when the
		// method returns early for a missing selection or factory.
		btnDesigner.IsEnabled = false;
		SendEvent(isRescanning ? ScriptEvent.PreRescanFlow : ScriptEvent.PreImportFlow);
		Node node = SelectedItem;
		if (node == null)
		{
			return;
		}
		Project project = Project.Current;
		// With no stream given, a rescan uses "Auto" and an import uses "All"; the value becomes
		// the imageType option of the input setting.
		if (stream == null)
		{
			stream = (isRescanning ? "Auto" : "All");
		}
		PluginFactory factory = IPSxCore.PluginManager.GetFactory("InputStorage");
		if (factory == null)
		{
			return;
		}
		Settings settings = flow.FindByCategory("Input");
		// On a rescan, each Input setting is replaced by a new InputStorage setting unless it
		// already uses that factory, or each Connector setting is when no Input exists. The
		// variable ends on the last replacement, or on the first one found if none needed
		// replacing.
		if (isRescanning)
		{
			if (settings == null)
			{
				settings = flow.FindByCategory("Connector");
				foreach (Settings item in flow.EnumerateAllInCategory("Connector").ToArray())
				{
					if (item.Factory != factory)
					{
						settings = factory.CreateSettings();
						flow.Replace(item, settings);
					}
				}
			}
			else
			{
				foreach (Settings item2 in flow.EnumerateAllInCategory("Input").ToArray())
				{
					if (item2.Factory != factory)
					{
						settings = factory.CreateSettings();
						flow.Replace(item2, settings);
					}
				}
			}
		}
		// When there is still no input setting, a fresh InputStorage setting is inserted at index
		// 0 so it runs first in the flow, but only if the factory produces one.
		if (settings == null && (settings = factory.CreateSettings()) != null)
		{
			flow.InsertPlugin(0, settings);
		}
		if (settings != null)
		{
			settings.SetOption("imageType", stream);
		}
		// A rescan records its start time and saves the tree into the project cache before
		// anything is processed.
		if (isRescanning)
		{
			_startRescan = DateTime.UtcNow;
			Storage.Save(root, project.Cache);
		}
		Progress.Reset();
		IdrsProgressWindow.Listener = this;
		// Only an import opens the progress window here; a rescan starts without it.
		if (!isRescanning)
		{
			IdrsProgressWindow.Show(LocalizeDictionary.GetString("Processing"), LocalizeDictionary.GetString("Preparing"), OnCancel, this, 100);
		}
		// These fields are shared with the worker and with OnFinishProcessing, so each run starts
		// with no error or stop recorded and with the abort signal cleared.
		processingFlow = flow;
		hasError = false;
		isStopping = false;
		AbortEvent.Reset();
		// Field validation and fieldset input stay off for the whole run; OnFinishProcessing
		// switches both back on.
		IPSxCore.Field.IsIgnoringValidation = true;
		FieldsetUI.IsInputDisabled = true;
		// This is the batch that owns the focused item: the item itself when it is a batch,
		// otherwise its batch ancestor.
		Node node2 = ((node.Type == IPSxCore.ItemType.Batch) ? node : node.GetAncestor(IPSxCore.ItemType.Batch));
		Node originalBatch = null;
		// A rescan with a Sorting step works on a new root folder holding a batch of the same
		// name, which adopts the original batch's children. The original batch goes to the worker
		// as originalBatch, and the managed batch is marked Running in the Capture activity.
		if (isRescanning && flow.FindByCategory("Sorting") != null)
		{
			Node node3 = new RootFolder(".").Node;
			node3.Add(new Batch(node2.Name)).AdoptChildren(node2);
			originalBatch = node2;
			node2 = node3;
			ManagedProjectServiceFacade.UpdateManagedBatch(GetManagedBatch(node2), ActivityStatus.Running, ProjectManager.CurrentUser.Id, LocalizeDictionary.GetString("ActivityStatusInProgress"), "Capture");
		}
		processThread = new Thread(Processing)
		{
			Name = "Processing"
		};
		processThread.SetApartmentState(ApartmentState.STA);
		if (nodes == null)
		{
			nodes = SelectedItems.ToList();
		}
		// The selection shrinks to distinct owning batches in selection order, and nodes without a
		// batch ancestor drop out; for example, two pages of batch A and one of batch B give [A,
		// B].
		List<Node> list = new List<Node>();
		foreach (Node node4 in nodes)
		{
			Node ancestor = ((node4.Type == IPSxCore.ItemType.Batch) ? node4 : node4.GetAncestor(IPSxCore.ItemType.Batch));
			if (ancestor != null && !list.Contains(ancestor))
			{
				list.Add(ancestor);
			}
		}
		nodes = list;
		// A rescan ignores the selection and processes only the batch (or new root) worked out
		// above.
		if (isRescanning && node2 != null)
		{
			nodes = new List<Node> { node2 };
		}
		// On an import, each batch that has a managed counterpart is set to Running in the
		// Exportation activity before the thread starts.
		if (!isRescanning && !isPrinting)
		{
			foreach (Node item3 in nodes)
			{
				ManagedBatch managedBatch = GetManagedBatch(item3);
				if (managedBatch != null)
				{
					ManagedProjectServiceFacade.UpdateManagedBatch(managedBatch, ActivityStatus.Running, ProjectManager.CurrentUser.Id, LocalizeDictionary.GetString("ActivityStatusInProgress"), "Exportation", isPrinting: true);
				}
			}
		}
		nodesToProcess = nodes;
		// nodesToProcess keeps the same list so OnFinishProcessing can update managed statuses for
		// exactly these batches.
		processThread.Start(new ExecutionContext(processingFlow, nodes, originalBatch, null, isRescanning, silentRun: false, ScanOperation.Run, uint.MaxValue));
	}

	private void OnFinishProcessing()
	{
		// The first call made while _nodes holds nodes sets _final, hands them to PrivateExport
		// with restore, clears the list and returns before any cleanup; the cleanup below runs
		// only on a later call.
		if (!_final && _nodes != null)
		{
			_final = true;
			PrivateExport(_nodes, restore: true);
			_nodes.Clear();
			return;
		}
		IPSxCore.Field.IsIgnoringValidation = false;
		FieldsetUI.IsInputDisabled = false;
		btnDesigner.IsEnabled = true;
		processThread = null;
		IdrsProgressWindow.Close();
		if (GlobalContext.Instance != null)
		{
			GlobalContext.Instance.IsScanning = false;
			GlobalContext.Instance.IsExporting = false;
		}
		if (isRescanning)
		{
			Tree.Update();
			List.Update();
		}
		Node node = null;
		Project current = Project.Current;
		// Managed status updates happen only for runs that are not printing, and only for batch
		// items that have a managed batch.
		if (!isPrinting && nodesToProcess != null && nodesToProcess.Any())
		{
			foreach (Node item in nodesToProcess)
			{
				if (item.Item.Type != IPSxCore.ItemType.Batch)
				{
					continue;
				}
				ManagedBatch managedBatch = GetManagedBatch(item);
				if (managedBatch == null)
				{
					continue;
				}
				// True when the batch is exported and every child is either exported or has all
				// its pages deleted. For example, D1 exported and D2 unexported with both pages
				// deleted gives true; an unexported child with null Children gives false.
				bool flag = item.IsExported && item.Children != null && item.Children.All((Node n) => n.IsExported || (n.Children != null && n.Children.All((Node page) => page.IsDeleted)));
				bool flag2 = current.DeleteBatchOnExport || SystemVariables.DeleteBatchOnExport;
				// Deletion needs a clean import (no rescan, no stop, no error), the
				// delete-on-export setting from the project or the system, and a fully exported
				// batch; isDeleting brackets the delete call.
				if (!isRescanning && !isStopping && flag2 && flag && !hasError)
				{
					isDeleting = true;
					Delete(hardDelete: true, fireExport: true, nowarning: false, new Node[1] { item });
					isDeleting = false;
					// The server-side batch is deleted only when its lock is obtained.
					if (ManagedProjectServiceFacade.TryLockBatch(managedBatch))
					{
						ManagedProjectServiceFacade.BatchDeleteSync(managedBatch.Id);
					}
					// The item to show afterwards is the next sibling, else the previous one, else
					// the parent.
					node = item.GetNextSibling() ?? item.GetPrevSibling() ?? item.RealParent;
				}
				else if (isRescanning)
				{
					// A clean rescan ends Capture successfully, then moves to Endingup when the
					// next activity is manual and authorized.
					if (!isStopping && !hasError)
					{
						ManagedProjectServiceFacade.UpdateManagedBatch(managedBatch, ActivityStatus.Ended_Successfully, ProjectManager.CurrentUser.Id, LocalizeDictionary.GetString("Finish"), "Capture");
						SydaDor.Activity nextActivity = managedBatch.NextActivity;
						if (nextActivity != null && nextActivity.IsManual && nextActivity.IsAuthorized)
						{
							ManagedProjectServiceFacade.UpdateManagedBatch(managedBatch, ActivityStatus.Endingup, ProjectManager.CurrentUser.Id, "", true);
						}
					}
					else
					{
						// An error gives Ended_InError with "Error"; a stop without error gives
						// Endingup with "Stopped".
						ActivityStatus status = ActivityStatus.Ended_InError;
						string ending = LocalizeDictionary.GetString("Error");
						if (!hasError)
						{
							status = ActivityStatus.Endingup;
							ending = LocalizeDictionary.GetString("Stopped");
						}
						ManagedProjectServiceFacade.UpdateManagedBatch(managedBatch, status, ProjectManager.CurrentUser.Id, ending, "Capture");
					}
				}
				else
				{
					// For an import: an error gives Ended_InError, an exported batch gives
					// Ended_Successfully with "Finish", and anything else gives Endingup with no
					// text.
					ActivityStatus status2 = ActivityStatus.Ended_InError;
					string ending2 = LocalizeDictionary.GetString("Error");
					if (!hasError)
					{
						if (item.IsExported)
						{
							status2 = ActivityStatus.Ended_Successfully;
							ending2 = LocalizeDictionary.GetString("Finish");
						}
						else
						{
							status2 = ActivityStatus.Endingup;
							ending2 = "";
						}
					}
					ManagedProjectServiceFacade.UpdateManagedBatch(managedBatch, status2, ProjectManager.CurrentUser.Id, ending2);
				}
			}
			nodesToProcess.Clear();
		}
		if (!isPrinting)
		{
			// The report goes to export.html in the project folder after every non-printing run,
			// including rescans and runs that failed or stopped.
			processingFlow.GlobalContext.GenerateReport(SydaDor.Project.Current.Path + "\\export.html");
		}
		// Batch errors, the export summary and the saved-page count are shown or recorded only
		// after a clean import.
		if (!isPrinting && !isRescanning && !isStopping && !hasError)
		{
			ShowBatchErrors();
			if (ShowExportSummary)
			{
				SummaryControl.ShowDialog(processingFlow.Summary, this);
			}
			UserSettings.Current.AddExportedPages(processingFlow.Summary.SavedPages);
		}
		// Flows and print or scan flags are cleared before selection and commands are refreshed,
		// so CanExecute handlers see the idle state.
		current?.ClearFlows();
		processingFlow = null;
		_flow = null;
		_scanFlow = null;
		isPrinting = false;
		IsScanning = false;
		if (node != null)
		{
			Show(node, focus: true, expand: true, refreshImage: false, updateSelection: true);
		}
		CommandManager.InvalidateRequerySuggested();
		UpdatePermissions();
		UpdateCommands();
		if (_final)
		{
			_nodes?.Clear();
		}
		SendEvent(isRescanning ? ScriptEvent.PostRescanFlow : ScriptEvent.PostImportFlow);
	}

	private void Processing(object parameter)
	{
		// Both deletes and flow runs arrive here; the operation in the context picks the path.
		ExecutionContext ctx = parameter as ExecutionContext;
		if (ctx.Operation == ScanOperation.Delete || ctx.Operation == ScanOperation.ManagedDelete)
		{
			// Each input leaves the selection, gets a HardDeleteChange (the managed variant
			// carries deleting and restored callbacks) and fires its type's pre-remove script
			// event. All changes go to UndoManager as one collection before Redo applies them one
			// by one, so the whole delete undoes as a unit.
			ChangeCollection changeCollection = new ChangeCollection();
			IdrsProgressWindow.Instance.Start(LocalizeDictionary.GetString("Preparing"), ctx.Inputs.Count());
			foreach (Node input in ctx.Inputs)
			{
				NodeSelection.Remove(input);
				HardDeleteChange hardDeleteChange;
				if (ctx.Operation == ScanOperation.ManagedDelete)
				{
					hardDeleteChange = new HardDeleteChange(input, delete_ManagedDeleting);
					hardDeleteChange.Restored += delete_ManagedRestored;
				}
				else
				{
					hardDeleteChange = new HardDeleteChange(input);
				}
				if (input.Type == IPSxCore.ItemType.Page)
				{
					Core.SendEvent(input, ScriptEvent.PreRemovePage);
				}
				else if (input.Type == IPSxCore.ItemType.Batch)
				{
					Core.SendEvent(input, ScriptEvent.PreRemoveBatch);
				}
				else if (input.Type == IPSxCore.ItemType.Document)
				{
					Core.SendEvent(input, ScriptEvent.PreRemoveDocument);
				}
				hardDeleteChange.Output = ctx.Output;
				changeCollection.Add(hardDeleteChange);
			}
			UndoManager.Add(changeCollection);
			int num = 0;
			foreach (Change item in changeCollection)
			{
				IdrsProgressWindow.Instance.Set(num++);
				IdrsProgressWindow.Instance.SetMessage(item.Description);
				item.Redo();
			}
			// Deletes finish through FinalizeDelete on the UI thread, not through
			// OnFinishProcessing.
			Dispatcher.BeginInvoke(delegate
			{
				FinalizeDelete(ctx);
			});
			return;
		}
		processingFlow = ctx.Flow;
		ScanningContext scanningContext = null;
		// A scanning context exists only when the flow has an ImageProcessing step, and it is
		// stopped in the finally block.
		if (processingFlow.FindByCategory("ImageProcessing") != null)
		{
			scanningContext = Node.NewScanningContext();
		}
		hasError = false;
		try
		{
			// IsExporting is set for every non-rescan run, printing included; OnFinishProcessing
			// clears it.
			if (!ctx.IsRescanning)
			{
				GlobalContext.Instance.IsExporting = true;
			}
			if (SydaDor.Project.Current != null)
			{
				GlobalContext.Instance.ResetExportFlag = SydaDor.Project.Current.ResetExportFlag;
			}
			Execute(ctx);
		}
		finally
		{
			scanningContext?.Stop();
			Dispatcher.BeginInvoke(OnFinishProcessing);
		}
	}

	private void OnStop(object sender, ExecutedRoutedEventArgs e)
	{
		OnCancel();
	}

	/// <summary>
	/// Returns the plugin's Configure result; it is false for null settings, for no matching
	/// plugin, or when Configure throws, which is logged and reported by message.
	/// </summary>
	private bool EditSettings(Settings settings)
	{
		if (settings == null)
		{
			return false;
		}
		Plugin plugin = IPSxCore.PluginManager.GetPlugin(settings.Factory);
		if (plugin == null)
		{
			return false;
		}
		bool result = false;
		try
		{
			result = plugin.Configure(this, settings);
		}
		catch (Exception exception)
		{
			Log.TraceException(exception);
			System.Windows.MessageBox.Show(string.Format(LocalizeDictionary.GetString("ConfigSettingsError"), settings.Name));
		}
		return result;
	}

	private void OnScannerSelect(object sender, ExecutedRoutedEventArgs e)
	{
		if (Project.Current.InputType.Settings is InputScanSettings)
		{
			ShowUserInterface("Select");
		}
	}

	private bool CheckProject()
	{
		if (SydaDor.Project.Current != null)
		{
			return true;
		}
		System.Windows.MessageBox.Show(LocalizeDictionary.GetString("LoadProjectError"));
		return false;
	}

	private void ScannerSettingsCmd_Executed(object sender, ExecutedRoutedEventArgs e)
	{
		if (SydaDor.Project.Current == null)
		{
			System.Windows.MessageBox.Show(LocalizeDictionary.GetString("LoadProjectError"));
		}
		else if (SystemVariables.VelvaNia())
		{
			InputType inputType = Project.Current.InputType;
			// A clone is edited, and the original is cleaned up and replaced only when the dialog
			// returns true. The InputType is set to null and back so the setter runs with a
			// changed value even though the same object returns; then the project is saved.
			if (inputType.Settings.Clone() is Settings settings && InputTypeSettingsControl.ShowDialog(settings.CreateUserInterface(null)) == true)
			{
				inputType.Settings.Cleanup();
				inputType.Settings = settings;
				SydaDor.Project.Current.InputType = null;
				SydaDor.Project.Current.InputType = inputType;
				SaveProject(SydaDor.Project.Current);
			}
		}
		else
		{
			ShowInputUserInterface();
		}
	}

	/// <summary>
	/// Same clone-then-commit pattern in a fixed-width, content-height dialog; hasCancel is passed
	/// to the dialog, and nothing happens if Clone gives no Settings.
	/// </summary>
	private void ShowUserInterface(object parameter = null, bool hasCancel = true)
	{
		InputType inputType = SydaDor.Project.Current.InputType;
		if (!(inputType.Settings.Clone() is Settings settings))
		{
			return;
		}
		bool? flag = new ContentDialog(settings.CreateUserInterface(parameter), LocalizeDictionary.GetString("Settings"), ScrollBarVisibility.Auto, ScrollBarVisibility.Auto, useScroll: true, showOKCancel: true, hasCancel)
		{
			SizeToContent = SizeToContent.Height,
			Width = 500.0,
			Owner = this,
			ResizeMode = ResizeMode.NoResize
		}.ShowDialog();
		if (flag == true)
		{
			inputType.Settings.Cleanup();
			inputType.Settings = settings;
			SydaDor.Project.Current.InputType = null;
			SydaDor.Project.Current.InputType = inputType;
			SaveProject(SydaDor.Project.Current);
		}
	}

	private void ShowInputUserInterface(object parameter = null)
	{
		if (SydaDor.Project.Current == null)
		{
			System.Windows.MessageBox.Show(LocalizeDictionary.GetString("LoadProjectError"));
		}
		else
		{
			ShowUserInterface(parameter);
		}
	}

	private void Rescan(DataFlow flow)
	{
		IsScanning = true;
		_startRescan = DateTime.UtcNow;
		Process(flow, isRescanning: true, null);
	}

	/// <summary>
	/// Accepts a ready flow or a file; otherwise it generates the current project's data flow,
	/// shows any errors instead of rescanning, and rescans with the first scanning flow, kept in
	/// _flow.
	/// </summary>
	private void Rescan(object parameter)
	{
		if (parameter is DataFlow flow)
		{
			Rescan(flow);
		}
		else if (parameter is string file)
		{
			Rescan(file);
		}
		else
		{
			if (!(SydaDor.Project.Current is Project project))
			{
				return;
			}
			project.GenerateDataFlow(null);
			if (project.Errors.Count > 0)
			{
				SummaryControl.ShowErrors(project, this);
				return;
			}
			_flow = project.Scanning.First();
			Rescan(_flow);
		}
	}

	private void OnRescan(object o, ExecutedRoutedEventArgs e)
	{
		// Rescan needs the system switch and a Yes answer; the image view is emptied before the
		// rescan starts.
		if (!SystemVariables.ShowRescan)
		{
			return;
		}
		string caption = LocalizeDictionary.GetString("RescanConfirmationTitle");
		string text = LocalizeDictionary.GetString("RescanConfirmationMessage");
		CMessageBox cMessageBox = new CMessageBox(eMessageBoxButton.YesNo, eMessageBoxImage.Question, text, caption, eMessageBoxResult.Yes);
		cMessageBox.ShowDialog();
		if (cMessageBox.GetResult() == eMessageBoxResult.Yes)
		{
			ImageView.Set(null, null, refreshImage: false, clearNullSampleMessage: true);
			Rescan(e.Parameter);
		}
	}

	/// <summary>
	/// Printing needs a loaded project, navigation mode and a selected non-root folder or document.
	/// </summary>
	private void CanPrint(object sender, CanExecuteRoutedEventArgs e)
	{
		if (Project.Current == null || !IsInNavigationMode)
		{
			e.CanExecute = false;
			return;
		}
		Node selectedItem = SelectedItem;
		e.CanExecute = selectedItem != null && !selectedItem.IsRoot && selectedItem.IsFolderOrDocument;
	}

	private void OnPrint(object sender, ExecutedRoutedEventArgs e)
	{
		CloseApplicationMenu();
		ProcessPrinting(SelectedItem, showPreview: false);
	}

	private void OnPrintPreview(object sender, ExecutedRoutedEventArgs e)
	{
		CloseApplicationMenu();
		ProcessPrinting(SelectedItem, showPreview: true);
	}

	private void ProcessPrinting(Node root, bool showPreview)
	{
		// The print flow is InputStorage followed by OutputPrinter; a missing factory ends the
		// method before any state is touched.
		DataFlow dataFlow = new DataFlow("Printing Flow");
		PluginFactory factory = IPSxCore.PluginManager.GetFactory("InputStorage");
		if (factory == null)
		{
			return;
		}
		Settings settings = factory.CreateSettings();
		if (settings != null)
		{
			dataFlow.AddPlugin(settings);
		}
		factory = IPSxCore.PluginManager.GetFactory("OutputPrinter");
		if (factory == null)
		{
			return;
		}
		Settings settings2 = dataFlow.Find(typeof(OutputPrinterSettings));
		if (settings2 == null)
		{
			factory = IPSxCore.PluginManager.GetFactory("OutputPrinter");
			if (factory == null)
			{
				return;
			}
			settings2 = factory.CreateSettings();
			// Printer choice order: the printer last picked in this session, then the user's saved
			// printer, then the system default.
			if (!string.IsNullOrEmpty(selectedPrinter))
			{
				settings2.SetOption("PrinterName", selectedPrinter);
			}
			else
			{
				string printerName = UserSettings.Current.PrinterName;
				if (string.IsNullOrEmpty(printerName))
				{
					(settings2 as OutputPrinterSettings).SetDefaultPrinter();
				}
				else
				{
					settings2.SetOption("PrinterName", printerName);
				}
			}
			// The handler records later printer changes in selectedPrinter for the next print.
			settings2.PropertyChanged += printer_PropertyChanged;
		}
		// A direct print goes ahead only when the setup dialog returns true; a preview skips the
		// dialog.
		if (!showPreview)
		{
			bool? num = OutputPrinter.OutputPrinterSetupControl.ShowDialog(settings2 as OutputPrinterSettings, null);
			bool? flag = true;
			if (!(num == flag))
			{
				return;
			}
		}
		// IsExporting is passed as the string "False" and the booleans as their ToString text,
		// since options are set as strings.
		settings2.SetOption("IsExporting", "False");
		settings2.SetOption("ShowPreview", showPreview.ToString());
		settings2.SetOption("PrintScaling", UserSettings.Current.PrintScaling.ToString());
		dataFlow.AddPlugin(settings2);
		// isPrinting is set only once printing goes ahead and stays set until OnFinishProcessing
		// clears it.
		isPrinting = true;
		hasError = false;
		isStopping = false;
		AbortEvent.Reset();
		Progress.Reset();
		IdrsProgressWindow.Show(LocalizeDictionary.GetString("Printing"), LocalizeDictionary.GetString("Preparing"), OnCancel, null, 100);
		processThread = new Thread(Processing)
		{
			Name = "Printing"
		};
		processThread.SetApartmentState(ApartmentState.STA);
		// This context carries only the flow and the root, unlike the import context.
		processThread.Start(new ExecutionContext(dataFlow, root));
	}

	private void printer_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (sender is OutputPrinterSettings && e.PropertyName.Equals("PrinterName"))
		{
			selectedPrinter = (sender as OutputPrinterSettings).PrinterName;
		}
	}

	private void OnCancelPrint(object sender, ExecutedRoutedEventArgs e)
	{
	}

	private void CleanTemporaryScanFolder()
	{
		// Runs in the background: unless the project parameter is "No", it deletes each top-level
		// file in the scanning directory, and any exception is swallowed.
		Task task = new Task(delegate
		{
			try
			{
				if (SydaDor.Project.Current.GetParameter("CleanTemporaryScanFolder") != "No")
				{
					IEnumerable<string> enumerable = Directory.EnumerateFiles(SystemVariables.GetScanningDir());
					if (enumerable.Any())
					{
						foreach (string item in enumerable)
						{
							FileIO.TryDelete(item);
						}
					}
				}
			}
			catch
			{
			}
		});
		task.Start();
	}

	public bool CanDeleteImages { get; set; }

	/// <summary>
	/// Creation is refused while creating, when not ready, without permission or in design mode;
	/// otherwise it depends on GetInsertPoint finding a place for the type.
	/// </summary>
	private bool CanCreate(IPSxCore.ItemType type)
	{
		if (isCreating || !IsReady() || !CreatePermission || IsInDesignMode)
		{
			return false;
		}
		return GetInsertPoint(ref type, out var _, out var _);
	}

	private void HasClipboard(object sender, CanExecuteRoutedEventArgs e)
	{
		e.CanExecute = _clipboard != null;
	}

	private void CanCopy(object sender, CanExecuteRoutedEventArgs e)
	{
		// The early returns leave CanExecute at its default of false.
		if (!IsReady() || !CopyPermission)
		{
			return;
		}
		if (SystemVariables.VelvaNia() && mnAppInfo.IsVisible)
		{
			return;
		}
		if (Equals(e.Source, ImageViewer))
		{
			e.CanExecute = ImageViewer.HasImage;
			return;
		}
		// In design mode, the first tree selection picks which list view's selection count
		// decides; with no tree selection, SimpleClipBoard decides.
		if (IsInDesignMode)
		{
			if (!DesignerHelper.ProjectTree.SelectedItems.Any())
			{
				SimpleClipBoard.Instance.CanCopy(sender, e);
				return;
			}
			IHierarchicalData hierarchicalData = DesignerHelper.ProjectTree.SelectedItems.First();
			if (hierarchicalData is ImageDefinitionCollection && SampleListControl.CurrentListView != null)
			{
				e.CanExecute = SampleListControl.CurrentListView.SelectedItems.Count > 0;
			}
			else if (hierarchicalData is BatchFieldsDefinition)
			{
				e.CanExecute = FieldDescriptorCollectionControl.CurrentListView != null && FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;
			}
			else if (hierarchicalData is BatchDefinitionCollection && BatchDefinitionsProperties.CurrentListView != null)
			{
				e.CanExecute = BatchDefinitionsProperties.CurrentListView.SelectedItems.Count > 0;
			}
			else if (hierarchicalData is DocumentFieldsDefinition)
			{
				e.CanExecute = FieldDescriptorCollectionControl.CurrentListView != null && FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;
			}
			else if (hierarchicalData is DocumentDefinitionCollection && DocumentDefinitionsProperties.CurrentListView != null)
			{
				e.CanExecute = DocumentDefinitionsProperties.CurrentListView.SelectedItems.Count > 0;
			}
			else if (hierarchicalData is PageDefinitionCollection && PagesProperties.CurrentListView != null)
			{
				e.CanExecute = PagesProperties.CurrentListView.SelectedItems.Count > 0;
			}
			else if (hierarchicalData is OutputTypeCollection && OutputTypesControl.CurrentListView != null)
			{
				e.CanExecute = OutputTypesControl.CurrentListView.SelectedItems.Count > 0;
			}
			else if (hierarchicalData is FieldDescriptorCollection && FieldDescriptorCollectionControl.CurrentListView != null)
			{
				e.CanExecute = FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;
			}
			else if (hierarchicalData is DataSourceTypeCollection && DataSourceTypesProperties.CurrentListView != null)
			{
				e.CanExecute = DataSourceTypesProperties.CurrentListView.SelectedItems.Count > 0;
			}
			else if (hierarchicalData is ProjectParametersCollection && ProjectParametersControl.CurrentListView != null && ProjectParametersControl.CurrentListView.SelectedItems.Count > 0)
			{
				// Copy stays disabled if any selected project parameter is a default one.
				foreach (object selectedItem in ProjectParametersControl.CurrentListView.SelectedItems)
				{
					if (((ProjectParameter)selectedItem).IsDefault)
					{
						return;
					}
				}
				e.CanExecute = ProjectParametersControl.CurrentListView.SelectedItems.Count > 0;
			}
			else
			{
				SimpleClipBoard.Instance.CanCopy(sender, e);
			}
		}
		else
		{
			// Outside design mode, any selected node can be copied.
			e.CanExecute = SelectedItem != null;
		}
	}

	private static void CanSelectAll(object sender, CanExecuteRoutedEventArgs e)
	{
		// Select all is enabled only when NodeSelection holds at least one node.
		e.CanExecute = NodeSelection.Nodes.Count > 0;
	}
}
