/*
 * Saves, renames and clones projects through the managed project service, and reports failures
 * from background work. SaveProject runs the export on a worker task guarded by _isSaving and
 * shows a cancellable progress window. If that task faults, its continuation hands it to EndTask,
 * which rethrows the chosen exception on the UI dispatcher. The RenameProject overloads narrow a
 * string id to a Guid and then to a name before renaming, clearing undo and exporting with data
 * updates paused. CloneProject copies the current project's folder into a free folder name.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using IPSxCore;
using IPSxCore.Exceptions;
using RenvaVel;
using IPSxDesigner;
using NorbeTo;
using NorbeTo.Backup;
using NorbeTo.Configuration;
using NorbeTo.Exceptions;
using NorbeTo.Properties;
using NorbeTo.Reader;
using NorbeTo.Twain;
using DraneTia.Work;
using SydaDor;
using SydaDor.Backup;
using SydaDor.Datamodel;
using SydaDor.Exceptions;
using Next;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.Win32;
using WPFLocalizeExtension.Engine;

namespace IPSxRibbon
{
	public partial class MainWindow
	{
		/// <summary>
		/// Save the current project.
		/// </summary>
		private async void SaveProject(Project project, ManagedProject managedProject, bool deleteReload)
		{
			// A second save while one is running is ignored; the flag is reset in the task's
			// finally block.
			if (_isSaving) { return; }

			_isSaving = true;

			var cancelSource = new CancellationTokenSource();

			IdrsProgressWindow.Show(LocalizeDictionary.GetString("Save"), LocalizeDictionary.GetString("Saving"), () => cancelSource.Cancel(), null, 100, true, false);

			var t = new Task(() =>
			{
				try
				{
					// Updates are paused before the export and resumed in finally, so they restart
					// even if the export throws.
					StopDataUpdate(true);

					var result = ManagedProjectServiceFacade.ExportToService(project, managedProject);

					if (deleteReload)
					{
						OnDeleteProject(project.DisplayName, true);
					}

					if (deleteReload && result != null)
					{
						// The reload uses the id and name returned by the export, not the original
						// project's.
						LoadManagedProject(result.Id, result.Name);
					}
				}
				finally
				{
					_isSaving = false;

					IdrsProgressWindow.Close();
					StartDataUpdate();
					GlobalContext.SendEvent("scanConfigure", false);
				}
			});

			// This continuation runs only when t faults. When t succeeds, tContinued is cancelled,
			// and awaiting it throws a TaskCanceledException that the empty catch absorbs.
			var tContinued = t.ContinueWith(
				delegate (Task tSpawning) // Task
				{
					EndTask(tSpawning);

					return tSpawning;
				},
				TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);

			// Start the save task
			t.Start();

			try
			{
				// Awaiting a faulted task rethrows here; the catch below absorbs it, so only
				// EndTask reports the exception.
				await t;
				await tContinued;
			}
			catch (Exception) { }

		}

		/// <summary>
		/// Rename current project.
		/// </summary>
		private void RenameProject(string id)
		{
			if (string.IsNullOrEmpty(id)) { return; }

			// A malformed id makes the Guid constructor throw a FormatException.
			RenameProject(new Guid(id));
		}

		/// <summary>
		/// Rename the project with the given "GUID".
		/// </summary>
		private void RenameProject(Guid guid)
		{
			if (Project.Current == null) { return; }

			RenameProject(guid, Project.Current.DisplayName);
		}

		/// <summary>
		/// Rename the project with the given "GUID".
		/// </summary>
		private void RenameProject(Guid guid, string name)
		{
			if (!SystemVariables.ShowRename || string.IsNullOrWhiteSpace(name)) { return; }

			var managedProject = ManagedProjectServiceFacade.LocalService?.GetManagedProject(guid, true);
			if (managedProject == null) { return; }

			var project = ProjectCollection.Instance.Find(managedProject.Name);
			if (project == null) { return; }

			var forceRefresh = false;
			// When the open project is the one being renamed, the live instance is renamed and the
			// navigator is forced to refresh.
			if (Project.Current != null && string.Equals(Project.Current.DisplayName, project.DisplayName, StringComparison.InvariantCultureIgnoreCase))
			{
				forceRefresh = true;

				project = Project.Current;

				ProjectsNavigatorControl.ForceRefresh = true;
			}

			project.Rename(name, forceRefresh, null);

			UndoManager.Clear();

			StopDataUpdate(false);

			try
			{
				ManagedProjectServiceFacade.ExportToService(project, managedProject);
			}
			finally
			{
				StartDataUpdate();
			}

			UserSettings.Current.LastProject = name;
		}

		/// <summary>
		/// Clone the current project.
		/// </summary>
		private static string CloneProject(string name)
		{
			var path = Project.Current.Path;
			if (path == null) { return null; }

			// dest dir
			var dest = System.IO.Path.Combine(System.IO.Path.Combine(SystemVariables.GetDataDir(), "Projects"), name);
			// For example, if "Invoices" exists, the loop tries "Invoices1", then "Invoices2",
			// because the suffix starts at 1 and increments after each use.
			var c = 1;
			while (Directory.Exists(dest))
			{
				dest = System.IO.Path.Combine(System.IO.Path.Combine(SystemVariables.GetDataDir(), "Projects"), name + c++);
			}

			// loop folder, translate file/folder name, copy to dest folder
			CloneDirectory(path, dest);

			return dest;
		}

		/// <summary>
		/// Handle <see cref="Task"/> exceptions.
		/// </summary>
		private void EndTask(Task t)
		{
			if (t == null || t.Exception == null) { return; }

			if (t.Exception.InnerExceptions != null && t.Exception.InnerExceptions.Count > 0)
			{
				// Inner exceptions are checked in order. The first TaskCanceledException ends
				// handling silently. Otherwise the first UserException wins, whether it is thrown
				// directly or wrapped one level deep.
				foreach (var ex in t.Exception.InnerExceptions)
				{
					// cancelled, return
					if (ex is TaskCanceledException) { return; }

					// find user exception to throw
					Exception e = null;
					var ue = ex as UserException;
					if (ue != null)
					{
						e = ue;
					}
					else
					{
						ue = ex.InnerException as UserException;
						if (ue != null)
						{
							e = ue;
						}
					}

					// ok
					if (e != null)
					{
						// Throwing inside BeginInvoke raises the exception on the UI thread
						// instead of the worker thread.
						Dispatcher.BeginInvoke(new Action(() =>
						{
							throw e;
						}));

						return;
					}
				}
			}

			// not found, throw default exception
			Dispatcher.BeginInvoke(new Action(() =>
			{
				// When no UserException is found, the whole AggregateException is raised.
				throw t.Exception;
			}));
		}
	}
}
