/*
 * Drives one stream through a list of processing settings in phases: Begin prepares each enabled
 * setting, Run executes them for the current image, and Abort, End and FreeContext close them
 * down. Settings that are DataFlow objects manage themselves. Every other enabled setting owns one
 * slot in the parallel plugins and PluginContexts lists, filled in Begin's order. The later phases
 * walk the same settings with a separate counter that advances only on plugin settings, so they
 * must receive the same list, with the same disabled flags, that Begin saw.
 */
using System.Collections.Generic;

using NLog;

using WPFLocalizeExtension.Engine;

namespace IPSxCore {
	public class StreamExecution: StreamContext {
		public StreamExecution(GlobalContext global)
			: base(global) {
		}

		public StreamExecution(StreamContext parent)
			: base(parent) {
		}

		/// <summary>
		/// Parallel to plugins: slot n holds what plugins[n].Begin returned, which may be null.
		/// </summary>
		private readonly List<IPluginContext> PluginContexts = new List<IPluginContext>();
		private readonly List<Plugin> plugins = new List<Plugin>();

		public bool Begin(IList<Settings> settings) {
			// Outside multi-thread flow, a document is created first when auto-creation is on and
			// no document path is set.
			if (!SystemVariables.IsMultiThreadFlow)
				if (GlobalContext.AutoCreateDocument && string.IsNullOrEmpty(DocumentPath))
					NewDocument();

			PluginContexts.Capacity = settings.Count;
			plugins.Capacity = settings.Count;
			var found = false;
			foreach (var setting in settings) {
				if (setting.IsDisabled) continue;
				found = true;
				var flow = setting as DataFlow;
				if (flow != null)
					flow.Begin(this);
				else {
					var plugin = PluginManager.GetPlugin(setting.Factory);
					// Returns false at the first missing plugin; the plugins already begun keep
					// their slots for FreeContext.
					if (plugin == null) {
						Log.TraceError("Missing plugin" + setting.Factory.Name);
						return false;
					}
					plugins.Add(plugin);
					try {
						var context = plugin.Begin(setting);
						if (context != null) context.Stream = this;
						// A null context is still added so that plugin and context indices stay
						// aligned.
						PluginContexts.Add(context);
					} catch (System.Exception e) {
						Log.TraceException(e, "  " + LocalizeDictionary.GetString("Plugin") + " " + setting.Factory.Name + LocalizeDictionary.GetString("Begin"));
						throw;
					}
				}
			}
			// Also false when every setting is disabled or the list is empty.
			return found;
		}

		public void Run(IList<Settings> settings) {
			if (@global.IsProcessingStorage)
				IsRescaning = true;
			if (@global.IsReadingStorage || @global.Operation == ScanOperation.Replace)
				IsImporting = false;

			var j = 0;
			// i walks the settings and j walks the plugin slots. Neither advances for a plugin
			// until its stream reports the page complete, so the same plugin runs again on the
			// next pass.
			for (var i = 0; i < settings.Count;) {
				var setting = settings[i];
				if (setting.IsDisabled) {
					++i;
					continue;
				}
				// Once an invalid image has been skipped, every remaining setting is passed over.
				if (@global.InvalidImageSkipped) {
					++i;
					continue;
				}
				try {
					var status = StatusOk;
					var flow = setting as DataFlow;
					if (flow != null) {
						flow.Run(this);
						if (flow.Context != null)
							status = flow.Context.Status;
						++i;
					} else {
						var pluginInstance = plugins[j];
						var context = PluginContexts[j];
						var stream = context.Stream;
						var isInput = false;
						// For an Input plugin, SetImage is tried first; if it returns true, the
						// plugin is not run on this pass.
						if (pluginInstance.Factory.Category.Equals("Input"))
							isInput = context.Stream.SetImage();

						if (!isInput) {
							pluginInstance.Run(context);
							Reporting.LogData(new RunPluginData(pluginInstance, context));
						}

						if (stream.PageIsComplete) {
							++j;
							++i;
						}

						// A stop request is turned back into OK when Flush succeeds.
						if (stream.Status == StatusStop && stream.Flush())
							stream.Status = StatusOk;

						if (pluginInstance.IsExecuted(context) && !pluginInstance.Factory.Category.Equals("Input")) {
							var image = stream.Global.Image;
							if (image != null) image.AddOperation(context.Settings.Guid);
						}
						status = stream.Status;
					}
					// Any non-OK status is copied to this stream, and StatusStop also ends the
					// loop.
					if (status != StatusOk) Status = status;
					if (status == StatusStop) break;
				} catch (System.Exception e) {
					if (GlobalContext.Instance.IsExporting)
						GlobalContext.Instance.ResetExport();
					Log.TraceException(e, "  " + LocalizeDictionary.GetString("Plugin") + " " + setting.Name + LocalizeDictionary.GetString("RunWith") + ImagePath);
					throw;
				}
			}
			// A child stream hands its image to the root when the root has none. The root's
			// importing flag is off during SetImage and is restored even if SetImage throws.
			if (!IsRoot && !Root.HasImage && HasImage) {
                var wasImporting = Root.IsImporting;
				try {
					Root.IsImporting = false;
					Root.SetImage(ImagePath, HasIdrsImage ? IdrsImage : null, Global.Rear, true);
				} finally {
					Root.IsImporting = wasImporting;
				}
			}
		}

		/// <summary>
		/// i counts plugin slots in Begin's order. An exception is logged with the plugin's name
		/// and rethrown, so the remaining settings are not aborted.
		/// </summary>
		public void Abort(IList<Settings> settings) {
			var i = 0;
			foreach (var setting in settings) {
				if (setting == null || setting.IsDisabled) continue;
				try {
					if (setting.GetType() == typeof(DataFlow)) ((DataFlow)setting).Abort();
					else {
						var plugin = plugins[i];
						var context = PluginContexts[i++];
						plugin.Abort(context);
					}
				} catch (System.Exception e) {
					Log.TraceException(e, " " + LocalizeDictionary.GetString("Plugin") + " " + setting.Factory.Name + LocalizeDictionary.GetString("RunWith") + ImagePath);
					throw;
				}
			}
		}

		public void End(IList<Settings> settings) {
			var i = 0;
			foreach (var setting in settings) {
				if (setting.IsDisabled) continue;
				try {
					if (setting.GetType() == typeof(DataFlow)) ((DataFlow)setting).End();
					else {
						var plugin = plugins[i];
						var context = PluginContexts[i++];
						plugin.End(context);
					}
				} catch (System.Exception e) {
					var pluginFactory = setting.Factory;
					var pluginName = pluginFactory != null ? pluginFactory.Name : "";
					Log.TraceException(e, " " + LocalizeDictionary.GetString("Plugin") + " " + pluginName + LocalizeDictionary.GetString("PluginEnd"));
					throw;
				}
			}
		}

		/// <summary>
		/// Frees every context even when some fail: the last exception is kept and rethrown after
		/// the list is cleared. The loop stops when it runs out of contexts; for example, if Begin
		/// returned false at the third plugin, only two slots exist.
		/// </summary>
		public void FreeContext(IList<Settings> settings) {
			var capacity = PluginContexts.Count;
			var j = 0;
			System.Exception exception = null;
			foreach (var setting in settings) {
				if (setting.IsDisabled) continue;
				var flow = setting as DataFlow;
				try {
					if (flow != null)
						flow.FreeContext(false);
					else {
						if (j >= capacity)
							break;
						var slot = j++;
						plugins[slot].Free(PluginContexts[slot]);
						// Clearing the slot drops this stream's reference to the freed context.
						PluginContexts[slot] = null;
					}
				} catch (System.Exception e) {
					Log.TraceException(e, "  " + LocalizeDictionary.GetString("Plugin") + " " + setting.Factory.Name + ". " + LocalizeDictionary.GetString("Free"));
					exception = e;
				}
			}
			PluginContexts.Clear();
			if (exception != null) throw exception;
		}
	}
}
