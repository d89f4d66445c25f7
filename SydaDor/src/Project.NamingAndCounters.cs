	/*
	 * Covers several jobs of the project: renaming items, naming batches and documents,
	 * dispatching events, handling fingerprints, reading parameters and keeping batch and document
	 * counters. Renaming changes an item's DisplayName and calls Refactor so that expressions
	 * which used the old name follow the new one. Script events go first to the script's OnEvent
	 * function and then, translated to CsEvent codes, to every registered CsEventHandler.
	 * Fingerprinting writes a list of fingerprint-enabled images, passes it to the extractor
	 * settings, then reads fingerprints.xml back onto matching images. The global counters load
	 * lazily (-1 means not loaded), mirror two ways into IntegerVariable objects, keep per-type
	 * values in Guid-keyed dictionaries, and persist as counter files or through the managed
	 * project service.
	 */
	using IPSx.Api;
	using IPSxCore;
	using IPSxCore.Expression;
	using IPSxCore.Extensions;
	using DraneTia;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data.OleDb;
	using System.IO;
	using System.Linq;
	using System.Runtime.Serialization.Json;
	using System.Threading;
	using System.Xml;
	using System.Xml.Serialization;
	using System.ServiceModel;

namespace SydaDor
{
    #region Project

    public partial class Project : HierarchicalData, IContext, INotifyPropertyChanged
    {
        /// <summary>
        /// Renames a project item and rewrites the expressions that use its old name. The rewrites
        /// depend on the item type. For example, renaming the PageDefinition "Invoice" to "Bill"
        /// calls Refactor("Invoice", "Bill") and then Refactor("Page.Types[Invoice]", "Bill").
        /// Types not listed below only get their DisplayName changed.
        /// </summary>
        public void Rename(IHierarchicalData data, string name)
        {
            if (data is Zone)
            {
                // The old name has to be read before DisplayName is overwritten, because it is the
                // search text passed to Refactor.
                string oldname = (data as Zone).DisplayName;
                (data as Zone).DisplayName = name;
                // Zones are referenced only in the form Image.<name>, so only that prefixed form
                // is rewritten.
                Refactor("Image." + oldname, "Image." + name);
            }
            else if (data is PageDefinition)
            {
                string oldname = (data as PageDefinition).DisplayName;
                (data as PageDefinition).DisplayName = name;
                Refactor(oldname, name);
                // The indexed form Page.Types[old] is replaced by the bare new name, not by
                // another indexer expression.
                Refactor("Page.Types[" + oldname + "]", name);
            }
            else if (data is BatchDefinition)
            {
                string oldname = (data as BatchDefinition).DisplayName;
                (data as BatchDefinition).DisplayName = name;
                Refactor(oldname, name);
                Refactor("Batch.Types[" + oldname + "]", name);
                // Batches are also referenced through Batch.Counters[...], so counter expressions
                // follow the rename as well.
                Refactor("Batch.Counters[" + oldname + "]", name);
            }
            else if (data is DocumentDefinition)
            {
                string oldname = (data as DocumentDefinition).DisplayName;
                (data as DocumentDefinition).DisplayName = name;
                Refactor(oldname, name);
                Refactor("Document.Types[" + oldname + "]", name);
                // Same pattern as batches, using the Document.Types and Document.Counters forms.
                Refactor("Document.Counters[" + oldname + "]", name);
            }
            else if (data is FieldDescriptor)
            {
                var field = data as FieldDescriptor;
                var oldname = field.DisplayName;
                field.DisplayName = name;
                // A field is referenced as <grandparent name>.<field name>. Without a grandparent
                // there is no qualifier to build, so only the display name changes.
                if (field.Parent?.Parent != null)
                {
                    Refactor(field.Parent.Parent.DisplayName + "." + oldname, field.Parent.Parent.DisplayName + "." + name);
                }
            }
            else if (data is ProjectParameter)
            {
                var label = data as ProjectParameter;
                var oldname = label.DisplayName;
                label.DisplayName = name;
                // Project parameters use the same grandparent-qualified form as fields.
                if (label.Parent?.Parent != null)
                {
                    Refactor(label.Parent.Parent.DisplayName + "." + oldname, label.Parent.Parent.DisplayName + "." + name);
                }
            }
            else if (data is OutputType)
            {
                string oldname = data.DisplayName;
                data.DisplayName = name;
                // Output types are rewritten only in their Output.Types[...] form; the bare name
                // is not refactored.
                Refactor("Output.Types[" + oldname + "]", name);
            }
            else
                data.DisplayName = name;
        }

        /// <summary>
        /// Delegates the whole check to SecurityManager and passes the names on unchanged.
        /// </summary>
        public bool HasPermissions(params string[] permissions)
        {
            return SecurityManager.HasPermissions(permissions);
        }

        #region Indexing

        /// <summary>
        /// Finds the batch definition whose naming expression should name a new batch and evaluates
        /// it. Definitions without a Naming expression are skipped. A definition whose name equals
        /// kind wins at once. Otherwise the last default definition seen is used. The result is
        /// null when neither exists. Example: with Batches A (default) and B, kind "B" returns B's
        /// name with Batch.Type = "B". Kind "C" evaluates A's expression with Batch.Type = "A".
        /// </summary>
        private string GetBatchName(VariableCollection variables, string kind = null)
        {
            ExpressionBase key = null;
            foreach (BatchDefinition prototype in Batches)
                if (prototype.IndexingType.Naming != null)
                {
                    // An exact match returns immediately, so later definitions, including
                    // defaults, are never looked at.
                    if (kind != null && prototype.DisplayName.Equals(kind))
                    {
                        variables["Batch.Type"] = kind;
                        return (string)prototype.IndexingType.Naming.Evaluate(this, variables, false);
                    }
                    // Every default overwrites both key and Batch.Type, so when several
                    // definitions are default the last one in the collection is used.
                    if (prototype.IsDefault)
                    {
                        variables["Batch.Type"] = prototype.DisplayName;
                        key = prototype.IndexingType.Naming;
                    }
                }

            // The expression runs against this project and the variables filled in above, and its
            // result is cast to string.
            return (key != null ? (string)key.Evaluate(this, variables, false) : null);
        }

        /// <summary>
        /// Mirrors GetBatchName for document definitions, setting Document.Type instead of
        /// Batch.Type.
        /// </summary>
        private string GetDocumentName(VariableCollection variables, string kind = null)
        {
            ExpressionBase key = null;
            foreach (DocumentDefinition prototype in Documents)
                if (prototype.IndexingType.Naming != null)
                {
                    // A matching kind returns at once, even if a default earlier in the list has
                    // already set Document.Type.
                    if (kind != null && prototype.DisplayName.Equals(kind))
                    {
                        variables["Document.Type"] = kind;
                        return (string)prototype.IndexingType.Naming.Evaluate(this, variables, false);
                    }
                    if (prototype.IsDefault)
                    {
                        variables["Document.Type"] = prototype.DisplayName;
                        key = prototype.IndexingType.Naming;
                    }
                }

            // When no definition matched and none is default, the result is null and Document.Type
            // is left as it was.
            return (key != null ? (string)key.Evaluate(this, variables, false) : null);
        }

        #endregion

        #region Script

        /// <summary>
        /// Reports whether the project script handled the call. The result is false when no
        /// ScriptTypes are loaded, and value is then null.
        /// </summary>
        public bool Evaluate(string function, List<object> parameters, out object value)
        {
            value = null;
            return ScriptTypes != null && ScriptTypes.Evaluate(function, parameters, out value);
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// The same event is passed by reference to each handler in turn, so whatever one handler
        /// assigns to it is what the next handler receives.
        /// </summary>
        private void SendEvent(ref CsEvent e)
        {
            foreach (CsEventHandler handler in EventHandlers)
            {
                handler.SendEvent(ref e);
            }
        }

        /// <summary>
        /// Builds a CsEvent from the code and action. The data field is filled with the node name
        /// only when data is an IPSxNode; any other object, or null, leaves it unset.
        /// </summary>
        private void SendEvent(CsEventCode code, CsAction action, object data = null)
        {
            var e = new CsEvent ();
            e.code = (int)code;
            e.action = (int)action;
            
            IPSxNode node = data as IPSxNode;
            if (node != null)
            {
                e.data = node.Name;
            }

            SendEvent(ref e);
        }

        /// <summary>
        /// Always calls the script's OnEvent function first. Then, if any handlers are registered,
        /// the script event type is translated into a code/action pair for them. Exceptions are
        /// traced and rethrown, and the timer is stopped in every case, including the early return.
        /// </summary>
        public virtual void SendEvent(ScriptEventArg arg)
        {
            IPSxCore.Timer timer = Log.Start("SendEvent");
            try
            {
                //process
                object value;//ignore the out parameter
                Evaluate("OnEvent", new List<object>() { arg }, out value);

                // The script has already received the event here, so an empty handler list skips
                // only the translation step.
                if (EventHandlers.Count < 1)
                {
                    return;
                }
                //event
                if (arg.eventType == ScriptEvent.ACQUIRE_START)
                {
                    SendEvent(CsEventCode.ACQUIRE, CsAction.START);
                }
                if (arg.eventType == ScriptEvent.ACQUIRE_END)
                {
                    SendEvent(CsEventCode.ACQUIRE, CsAction.END);
                }
                if (arg.eventType == ScriptEvent.PAGE_START)
                {
                    SendEvent(CsEventCode.PAGE, CsAction.START, arg.node);
                }
                if (arg.eventType == ScriptEvent.PAGE_END)
                {
                    SendEvent(CsEventCode.PAGE, CsAction.END, arg.node);
                }
                if (arg.eventType == ScriptEvent.BATCH_START)
                {
                    SendEvent(CsEventCode.BATCH, CsAction.START, arg.node);
                }
                if (arg.eventType == ScriptEvent.BATCH_END)
                {
                    SendEvent(CsEventCode.BATCH, CsAction.END, arg.node);
                }
                if (arg.eventType == ScriptEvent.DOCUMENT_START)
                {
                    SendEvent(CsEventCode.DOCUMENT, CsAction.START, arg.node);
                }
                if (arg.eventType == ScriptEvent.DOCUMENT_END)
                {
                    SendEvent(CsEventCode.DOCUMENT, CsAction.END, arg.node);
                }
                // Dependent page, batch and document events map to VALIDATE, INDEXING and
                // SEPARATION respectively.
                if (arg.eventType == ScriptEvent.DEPENDENT_PAGE_START)
                {
                    SendEvent(CsEventCode.VALIDATE, CsAction.START, arg.node);
                }
                if (arg.eventType == ScriptEvent.DEPENDENT_BATCH_START)
                {
                    SendEvent(CsEventCode.INDEXING, CsAction.START, arg.node);
                }
                if (arg.eventType == ScriptEvent.DEPENDENT_DOCUMENT_START)
                {
                    SendEvent(CsEventCode.SEPARATION, CsAction.START, arg.node);
                }

                if (arg.eventType == ScriptEvent.DEPENDENT_PAGE_END)
                {
                    SendEvent(CsEventCode.VALIDATE, CsAction.END, arg.node);
                }
                if (arg.eventType == ScriptEvent.DEPENDENT_BATCH_END)
                {
                    SendEvent(CsEventCode.INDEXING, CsAction.END, arg.node);
                }
                if (arg.eventType == ScriptEvent.DEPENDENT_DOCUMENT_END)
                {
                    SendEvent(CsEventCode.SEPARATION, CsAction.END, arg.node);
                }

                // Independent page, batch and document events map to EXTRACT, ANALYSE and
                // CLASSIFY. Event types not tested here reach only the script.
                if (arg.eventType == ScriptEvent.INDEPENDENT_PAGE_START)
                {
                    SendEvent(CsEventCode.EXTRACT, CsAction.START, arg.node);
                }
                if (arg.eventType == ScriptEvent.INDEPENDENT_BATCH_START)
                {
                    SendEvent(CsEventCode.ANALYSE, CsAction.START, arg.node);
                }
                if (arg.eventType == ScriptEvent.INDEPENDENT_DOCUMENT_START)
                {
                    SendEvent(CsEventCode.CLASSIFY, CsAction.START, arg.node);
                }

                if (arg.eventType == ScriptEvent.INDEPENDENT_PAGE_END)
                {
                    SendEvent(CsEventCode.EXTRACT, CsAction.END, arg.node);
                }
                if (arg.eventType == ScriptEvent.INDEPENDENT_BATCH_END)
                {
                    SendEvent(CsEventCode.ANALYSE, CsAction.END, arg.node);
                }
                if (arg.eventType == ScriptEvent.INDEPENDENT_DOCUMENT_END)
                {
                    SendEvent(CsEventCode.CLASSIFY, CsAction.END, arg.node);
                }
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
                throw;
            }
            finally
            {
                Log.Stop(timer);
            }
        }

        #endregion

        #region Fingerprints

        /// <summary>
        /// Depth-first search through the page tree. It returns true at the first page with
        /// fingerprinting enabled, at any depth, and skips null child collections.
        /// </summary>
        static bool FingerprintIsEnabled(PageDefinitionCollection pages)
        {
            foreach (PageDefinition page in pages)
            {
                if (page.EnableFingerPrint)
                {
                    return true;
                }

                if (page.Pages != null && FingerprintIsEnabled(page.Pages))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Replaced by a fresh settings object from the ExtractFingerprint factory on each
        /// UpdateFingerprints call, so options set earlier are lost.
        /// </summary>
        public Settings ExtractFingerPrintSettings { get; set; }

        /// <summary>
        /// A full reset: deletes the cached .xfp file and points the classify option at
        /// fingerprints.xml before reading.
        /// </summary>
        public void ResetFingerPrint()
        {
            UpdateFingerprints(true);
        }

        /// <summary>
        /// Recreates the extractor settings and writes fingerprints.ips, the list of enabled
        /// images. It passes that list to the settings as alternatePath and then deletes the file.
        /// Finally it reads fingerprints.xml and copies each fingerprint and confidence onto the
        /// images whose disk path matches.
        /// </summary>
        public void UpdateFingerprints(bool reset = false)
        {
            //update extract fingerprint settings

            var fact = PluginManager.GetFactory("ExtractFingerprint");
            ExtractFingerPrintSettings = fact.CreateSettings();

            //xfp 
            string path = System.IO.Path.Combine(Path, "fingerprints.xfp");
            if (reset)
            {
                // The .xfp file is removed only on reset. Otherwise any existing file is left in
                // place.
                FileIO.TryDelete(path);
            }

            path = System.IO.Path.Combine(Path, "fingerprints.ips");
            GenerateFingerprints(path);
            ExtractFingerPrintSettings.SetOption("alternatePath", path);
            FileIO.TryDelete(path);

            //xml
            path = System.IO.Path.Combine(Path, "fingerprints.xml");
            // The classify option is set only on reset or when fingerprints.xml is absent.
            if (reset || !File.Exists(path))
            {
                ExtractFingerPrintSettings.SetOption("classify", path);
            }
            using (var xml = XmlReader.Create(path))
            {
                while (xml.Read())
                {
                    if (xml.NodeType == XmlNodeType.Element)
                        if (xml.Name.Equals("fingerprint", StringComparison.InvariantCultureIgnoreCase))
                        {
                            string file = xml.GetAttribute("path");
                            if (!string.IsNullOrEmpty(file))
                            {
                                // Relative paths in the XML are resolved against the samples
                                // directory before being compared with image paths.
                                if (!System.IO.Path.IsPathRooted(file))
                                    file = System.IO.Path.Combine(SystemVariables.SamplesDirectory, file);
                                int confidence;
                                // A missing or non-numeric confidence attribute becomes 0.
                                if (!int.TryParse(xml.GetAttribute("confidence"), out confidence)) confidence = 0;
                                xml.MoveToContent();
                                // The reader is on the fingerprint element, so one Read moves to
                                // its first child, and that node's Value is taken as the
                                // fingerprint text.
                                xml.Read();
                                UpdateFingerprints(Pages, file, xml.Value, confidence);
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Walks the whole page tree and updates every image whose PathOnDisk equals path, ignoring
        /// case. Images under pages with fingerprinting disabled get a null fingerprint and
        /// confidence 0 instead of the values read.
        /// </summary>
        private static void UpdateFingerprints(PageDefinitionCollection pages, string path, string fingerprint, int confidence)
        {
            foreach (PageDefinition page in pages)
            {
                foreach (ImageDefinition image in page.CurrentImages)
                {
                    if (image.PathOnDisk.Equals(path, StringComparison.InvariantCultureIgnoreCase))
                    {
                        image.Fingerprint = page.EnableFingerPrint ? fingerprint : null;
                        image.Confidence = page.EnableFingerPrint ? confidence : 0;
                    }
                }

                UpdateFingerprints(page.Pages, path, fingerprint, confidence);
            }
        }

        /// <summary>
        /// Writes a fingerprints root element holding one entry per image, replacing any existing
        /// file at path.
        /// </summary>
        public void GenerateFingerprints(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
            using (var xml = XmlWriter.Create(path, IPSxCore.Extensions.Xml.Settings))
            {
                xml.WriteStartElement("fingerprints");
                GenerateFingerprints(xml, Pages);
                xml.WriteEndElement();
            }
        }

        /// <summary>
        /// For each enabled page that has images, writes &lt;fingerprint path="file
        /// name"&gt;&lt;key&gt;page name&lt;/key&gt;&lt;/fingerprint&gt;. Only the file name goes
        /// in, not the folder. Sub-pages are visited whether or not their parent is enabled.
        /// </summary>
        private static void GenerateFingerprints(XmlWriter xml, PageDefinitionCollection pages)
        {
            foreach (PageDefinition page in pages)
            {
                if (page.CurrentImages.Count > 0 && page.EnableFingerPrint)
                    foreach (ImageDefinition image in page.CurrentImages)
                    {
                        string name = System.IO.Path.GetFileName(image.PathOnDisk);
                        // GetFileName returns null only for a null path, so images without a disk
                        // path are skipped.
                        if (name != null)
                        {
                            xml.WriteStartElement("fingerprint");
                            xml.WriteAttributeString("path", name);
                            xml.WriteElementString("key", page.DisplayName);
                            xml.WriteEndElement();
                        }
                    }
                GenerateFingerprints(xml, page.Pages);
            }
        }

        #endregion

        #region Parameter Processing

        /// <summary>
        /// An unknown label is ignored silently; no parameter is created.
        /// </summary>
        public void SetParameter(string label, string value)
        {
            var parameter = Parameters.GetParameter(label);
            if (parameter == null)
                return;
            parameter.Value = value;
        }

        /// <summary>
        /// Returns null both for an unknown label and for a parameter whose Value is null.
        /// </summary>
        public string GetParameter(string label)
        {
            var parameter = Parameters.GetParameter(label);
            if (parameter == null)
                return null;
            return parameter.Value;
        }

        /// <summary>
        /// Returns the parameter parsed as an integer. The fallback value, -1 unless the caller
        /// passes one, is returned when the parameter is missing or empty.
        /// </summary>
        int GetParameterAsInt(string label, int value = -1)
        {
            var parameter = Parameters.GetParameter(label);
            if (parameter == null || string.IsNullOrEmpty(parameter.Value))
                return value;
            if (!int.TryParse(parameter.Value, out value))
                return value;
            return value;
        }

        public bool ScanAfterValidation
        {
            // True only when a Parameters collection exists and FindParameter matches this label
            // with "Yes". The other flag properties below follow the same pattern.
            get { return Parameters != null && Parameters.FindParameter("ScanAfterValidation", "Yes"); }
        }

        public bool ShowLogs
        {
            get { return Parameters != null && Parameters.FindParameter("ShowLogs", "Yes"); }
        }

        public bool ShowScanSummary
        {
            get { return Parameters != null && Parameters.FindParameter("ShowScanSummary", "Yes"); }
        }

        public bool ShowExportSummary
        {
            get { return Parameters != null && Parameters.FindParameter("ShowExportSummary", "Yes"); }
        }

        public bool ExportAll
        {
            get { return Parameters != null && Parameters.FindParameter("ExportAll", "Yes"); }
        }

        public bool ResetExportFlag
        {
            get { return Parameters != null && Parameters.FindParameter("ResetExportFlag", "Yes"); }
        }

        public int History
        {
            // History passes 0 as its fallback; the other integer settings fall back to -1.
            get { return GetParameterAsInt("History", 0); }
        }

        public int JpegQuality
        {
            get { return GetParameterAsInt("JpegQuality"); }
        }

        public int ScanAppTimeOutPerImage
        {
            get { return GetParameterAsInt("ScanAppTimeOutPerImage"); }
        }

        public int ScanQueueTrigWait
        {
            get { return GetParameterAsInt("ScanQueueTrigWait"); }
        }

        public int ScanQueueTrigReady
        {
            get { return GetParameterAsInt("ScanQueueTrigReady"); }
        }

        public bool AutoSelectInvalid
        {
            get { return Parameters != null && Parameters.FindParameter("AutoSelectInvalid", "Yes"); }
        }

        public bool AutoZoom
        {
            get { return Parameters != null && Parameters.FindParameter("AutoZoom", "Yes"); }
        }

        public bool AutoSelect
        {
            get { return Parameters != null && Parameters.FindParameter("AutoSelect", "Yes"); }
        }

        public bool RemoveTabs
        {
            get { return Parameters != null && Parameters.FindParameter("RemoveTabs", "Yes"); }
        }

        public bool AutoCapture
        {
            get { return Parameters != null && Parameters.FindParameter("AutoCapture", "Yes"); }
        }

        public bool AutoProcess
        {
            get { return Parameters != null && Parameters.FindParameter("AutoProcess", "Yes"); }
        }

        public bool ResetVariables
        {
            get { return Parameters != null && Parameters.FindParameter("ResetVariables", "Yes"); }
        }

        public bool TreeVirtualization
        {
            get { return Parameters != null && Parameters.FindParameter("TreeVirtualization", "Yes"); }
        }

        public int Threads
        {
            get { return GetParameterAsInt("Threads"); }
        }

        public bool OutOfSpecBarcodes
        {
            get { return Parameters != null && Parameters.FindParameter("OutOfSpecBarcodes", "Yes"); }
        }

        public bool BitonalInputFile
        {
            get { return Parameters != null && Parameters.FindParameter("BitonalInputFile", "Yes"); }
        }

        #endregion

        #region Document Counters

        /// <summary>
        /// Brings the variable in line with the cached integer and returns it. The handler is
        /// removed before it is added, so repeated calls to this getter leave exactly one
        /// subscription. It reads the field, not the property, so getting the variable never
        /// triggers loading from disk.
        /// </summary>
        public IntegerVariable DocumentCounter
        {
            get
            {
                if (documentCounter.Value == null || (int)documentCounter.Value != documentCounterValue)
                {
                    documentCounter.Value = documentCounterValue;
                }

                documentCounter.PropertyChanged -= DocumentCounter_PropertyChanged;
                documentCounter.PropertyChanged += DocumentCounter_PropertyChanged;

                return documentCounter;
            }
        }

        /// <summary>
        /// A negative field means the counter is not loaded yet. The first get fills it from
        /// ReadCounter("document").
        /// </summary>
        public int DocumentCounterValue
        {
            get
            {
                if (documentCounterValue < 0)
                    documentCounterValue = ReadCounter("document");
                return documentCounterValue; 
            }
            set
            {
                // This equality guard stops the update loop: setting DocumentCounter.Value raises
                // the variable's PropertyChanged event, whose handler assigns the same number back
                // here and returns at this line.
                if (documentCounterValue == value) return;
                documentCounterValue = value;
                DocumentCounter.Value = value;
                OnPropertyChanged("DocumentCounterValue");
            }
        }

        /// <summary>
        /// Makes the binding two-way: changes made directly to the IntegerVariable are copied back
        /// into the integer counter and announced as a property change.
        /// </summary>
        private void DocumentCounter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Value"))
            {
                DocumentCounterValue = (int)DocumentCounter.Value;
            }
        }

        /// <summary>
        /// Fills Document.Counter with the global value, plus one Document.Counters[name] entry per
        /// definition. The delta is added to the per-type values only. Example: global 41, Invoice
        /// 7, delta 1 gives Document.Counter = 41 and Document.Counters[Invoice] = 8.
        /// </summary>
        private void GetDocumentCounters(ref VariableCollection variables, int delta = 0)
        {
            variables["Document.Counter"] = DocumentCounterValue;
            foreach (DocumentDefinition definition in Documents)
                variables["Document.Counters[" + definition.DisplayName + "]"] = GetDocumentCounter(definition.IndexingType) + delta;
        }

        /// <summary>
        /// A null or unknown type name falls back to the global document counter. When several
        /// definitions share a name, the first one is used.
        /// </summary>
        private int GetDocumentCounter(string type = null)
        {
            if (type != null)
                foreach (DocumentDefinition definition in Documents)
                    if (definition.DisplayName == type)
                        return GetDocumentCounter(definition.IndexingType);
            return DocumentCounterValue;
        }

        /// <summary>
        /// Per-type counters are cached by the type's Guid string. The first lookup for a type
        /// reads it from storage and later calls use the cache.
        /// </summary>
        private int GetDocumentCounter(IndexingType type)
        {
            if (type == null)
                return DocumentCounterValue;
            string guid = type.Guid.ToString();
            if (!documentCounters.ContainsKey(guid))
                documentCounters.Add(guid, ReadCounter("document", type));
            return documentCounters[guid];
        }

        /// <summary>
        /// Only the first definition with that name is updated.
        /// </summary>
        private void SetDocumentCounter(string kind, int value)
        {
            foreach (DocumentDefinition definition in Documents)
                if (definition.DisplayName == kind)
                {
                    SetDocumentCounter(definition.IndexingType, value);
                    break;
                }
        }

        /// <summary>
        /// Updates only the in-memory cache; nothing is written until a write method runs.
        /// </summary>
        private void SetDocumentCounter(IndexingType type, int value)
        {
            if (type == null || documentCounters == null)
                return;
            documentCounters[type.Guid.ToString()] = value;
        }

        private void IncrementDocumentCounter(string path, string name)
        {
            // The type is found by Name in the shared TypesContext. When none matches, type is
            // null and only the global counter is advanced.
            IncrementDocumentCounter(path, IPSxCore.TypesContext.DocumentTypes.FirstOrDefault(t => t.Name == name));
        }

        /// <summary>
        /// Advances the global and statistics counters and writes them under path. It then advances
        /// the type's counter, if a type is given. Example: global 41 becomes 42 in
        /// document.counter; type value 7 becomes 8 in document.&lt;guid&gt;.counter.
        /// </summary>
        private void IncrementDocumentCounter(string path, IndexingType type = null)
        {
            DocumentCounterValue++;
            StatsDocumentsCounter++;
            WriteCounter(path, "document.counter", DocumentCounterValue);
            WriteCounter(path, "statsDocumentsCounter.counter", StatsDocumentsCounter);
            if (type == null) return;
            int value = GetDocumentCounter(type) + 1;
            SetDocumentCounter(type, value);
            WriteCounter(path, "document." + type.Guid + ".counter", value);
        }

        /// <summary>
        /// Does nothing unless reset on new batch is enabled. It then zeroes the global counter and
        /// the per-type counters of definitions flagged ResetCounter, and saves through the managed
        /// service.
        /// </summary>
        public void ResetDocumentCounter()
        {
            if (!isResetDocumentCounterOnNewBatch) return;
            DocumentCounterValue = 0;
            foreach (DocumentDefinition definition in Documents)
                if (definition.ResetCounter)
                    SetDocumentCounter(definition.IndexingType, 0);

            WriteCounters();
        }

        /// <summary>
        /// Gates ResetDocumentCounter, which IncrementBatchCounter calls before each new batch.
        /// </summary>
        public bool IsResetDocumentCounterOnNewBatch
        {
            get { return isResetDocumentCounterOnNewBatch; }
            set
            {
                isResetDocumentCounterOnNewBatch = value;
                OnPropertyChanged("IsResetDocumentCounterOnNewBatch");
            }
        }

        public bool IsStartScanAtCreationEnabled
        {
            get { return isStartScanAtCreationEnabled; }
            set
            {
                isStartScanAtCreationEnabled = value;
                OnPropertyChanged("IsStartScanAtCreationEnabled");
            }
        }

        #endregion

        #region Batch Counters

        /// <summary>
        /// Same sync and single-subscription pattern as DocumentCounter, applied to the batch
        /// variable.
        /// </summary>
        public IntegerVariable BatchCounter
        {
            get
            {                
                if (batchCounter.Value == null || (int)batchCounter.Value != batchCounterValue)
                {
                    batchCounter.Value = batchCounterValue;
                }
                
                batchCounter.PropertyChanged -= BatchCounter_PropertyChanged;
                batchCounter.PropertyChanged += BatchCounter_PropertyChanged;

                return batchCounter;
            }
        }

        /// <summary>
        /// Loads lazily, like the document counter. A negative stored value is clamped to 0, so the
        /// read from storage happens only once.
        /// </summary>
        public int BatchCounterValue
        {
            get
            {
                if (batchCounterValue < 0)
                {
                    batchCounterValue = ReadCounter("batch");
                    if (batchCounterValue < 0)
                        batchCounterValue = 0;
                }
                return batchCounterValue;
            }
            set
            {
                if (batchCounterValue == value) return;
                batchCounterValue = value;
                // Writes the field directly rather than going through BatchCounter, then relies on
                // the handler's equality guard to stop the echo.
                batchCounter.Value = value;
                OnPropertyChanged("BatchCounterValue");
            }
        }

        /// <summary>
        /// Statistics totals. They are advanced together with the global counters, but neither
        /// reset method here touches them.
        /// </summary>
        public int StatsBatchsCounter { get; set; }
        public int StatsDocumentsCounter { get; set; }

        private void BatchCounter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Value"))
            {
                BatchCounterValue = (int)BatchCounter.Value;
            }
        }

        /// <summary>
        /// Same as GetDocumentCounters, but the per-type value is looked up by display name and
        /// then by indexing type.
        /// </summary>
        private void GetBatchCounters(ref VariableCollection variables, int delta = 0)
        {
            variables["Batch.Counter"] = BatchCounterValue;
            foreach (BatchDefinition definition in Batches)
                variables["Batch.Counters[" + definition.DisplayName + "]"] = GetBatchCounter(definition.DisplayName) + delta;
        }

        /// <summary>
        /// A null or unknown name returns the global batch counter.
        /// </summary>
        private int GetBatchCounter(string type = null)
        {
            if (type == null)
                return BatchCounterValue;
            foreach (BatchDefinition definition in Batches)
                if (definition.DisplayName == type)
                    return GetBatchCounter(definition.IndexingType);
            return BatchCounterValue;
        }

        /// <summary>
        /// Guid-keyed cache, loaded from storage the first time each batch type is requested.
        /// </summary>
        private int GetBatchCounter(IndexingType type)
        {
            if (type == null)
                return BatchCounterValue;
            string guid = type.Guid.ToString();
            if (!batchCounters.ContainsKey(guid))
                batchCounters.Add(guid, ReadCounter("batch", type));
            return batchCounters[guid];
        }

        /// <summary>
        /// Updates the first batch definition whose display name equals kind.
        /// </summary>
        private void SetBatchCounter(string kind, int value)
        {
            foreach (BatchDefinition definition in Batches)
                if (definition.DisplayName == kind)
                {
                    SetBatchCounter(definition.IndexingType, value);
                    break;
                }
        }

        private void SetBatchCounter(IndexingType type, int value)
        {
            if (type == null && batchCounters != null)
                return;
            batchCounters[type.Guid.ToString()] = value;
        }

        /// <summary>
        /// Resolves the batch type by Name in TypesContext. An unmatched name advances only the
        /// global counter.
        /// </summary>
        private void IncrementBatchCounter(string path, string name)
        {
            IncrementBatchCounter(path, IPSxCore.TypesContext.BatchTypes.FirstOrDefault(t => t.Name == name));
        }

        /// <summary>
        /// Resets document numbering first (when that is enabled), then advances the batch and
        /// statistics counters and, for a given type, its own counter. Each new value is written
        /// under path.
        /// </summary>
        private void IncrementBatchCounter(string path, IndexingType type = null)
        {
            ResetDocumentCounter();

            BatchCounterValue++;
            StatsBatchsCounter++;
            WriteCounter(path, "batch.counter", BatchCounterValue);
            WriteCounter(path, "statsBatchsCounter.counter", StatsBatchsCounter);
            if (type == null) return;
            int value = GetBatchCounter(type) + 1;
            SetBatchCounter(type, value);
            WriteCounter(path, "batch." + type.Guid + ".counter", value);
        }

        /// <summary>
        /// Zeroes the global counter and every per-type value already cached; types never loaded
        /// keep their stored value. The keys are copied to a list first so the loop can assign
        /// through the indexer without enumerating the collection it changes.
        /// </summary>
        public void ResetBatchCounter()
        {
            BatchCounterValue = 0;
            foreach (string key in new List<string>(batchCounters.Keys))
                batchCounters[key] = 0;
            WriteCounters();
        }
        #endregion

        #region counters
        /// <summary>
        /// Forces both global counters to be re-read from storage. It clears the field, reads the
        /// property (which loads the stored value), clears the field again and assigns through the
        /// setter, so the equality guard cannot skip the update. Example: stored 12, memory 10
        /// gives 12 in the field and the variable, with change notification. Per-type caches are
        /// not reloaded.
        /// </summary>
        public void ReloadCounters()
        {
            this.batchCounterValue = -1;
            int batch = BatchCounterValue;
            this.batchCounterValue = -1;
            BatchCounterValue = batch;
            this.documentCounterValue = -1;
            int document = DocumentCounterValue;
            this.documentCounterValue = -1;
            DocumentCounterValue = document;
        }

        /// <summary>
        /// Saves only when id is the Id of the current managed project. Any other id, or having no
        /// managed project, does nothing.
        /// </summary>
        public void WriteCounters(Guid id)
        {
            var managedProject = ManagedProjectServiceFacade.ManagedProject;
            if (managedProject == null)
            {
                return;
            }
            if (id != managedProject.Id)
            {
                return;
            }
            WriteCounters();
        }
        /// <summary>
        /// Hands the save to the local managed-project service. It returns silently when there is
        /// no managed project or no service.
        /// </summary>
        public void WriteCounters()
        {
            var managedProject = ManagedProjectServiceFacade.ManagedProject;
            if (managedProject == null)
            {
                return;
            }

            var managed = ManagedProjectServiceFacade.LocalService;
            if (managed == null)
            {
                return;
            }
            managed.WriteCounters(managedProject);
        }

        /// <summary>
        /// Same guards as WriteCounters, but saves only the SetCounter operation values.
        /// </summary>
        public void WriteSettingsCounters()
        {
            var managedProject = ManagedProjectServiceFacade.ManagedProject;
            if (managedProject == null)
            {
                return;
            }

            var managed = ManagedProjectServiceFacade.LocalService;
            if (managed == null)
            {
                return;
            }
            managed.WriteSettingsCounters(managedProject);
        }
        public void WriteCountersLocal()
        {
            WriteCounters(Path);
        }
        /// <summary>
        /// Writes every counter file under path: statistics, global and per-type batch values,
        /// global and per-type document values, then the SetCounter settings. It uses the backing
        /// fields, so no value is read from storage here.
        /// </summary>
        public void WriteCounters(string path)
        {
            WriteCounter(path, "statsBatchsCounter.counter", StatsBatchsCounter);
            WriteCounter(path, "statsDocumentsCounter.counter", StatsDocumentsCounter);
            WriteCounter(path, "batch.counter", batchCounterValue);
            foreach (string key in batchCounters.Keys)
                WriteCounter(path, "batch." + key + ".counter", batchCounters[key]);
            WriteCounter(path, "document.counter", documentCounterValue);
            foreach (string key in documentCounters.Keys)
                WriteCounter(path, "document." + key + ".counter", documentCounters[key]);

            WriteSettingsCounters(path);
        }

        /// <summary>
        /// Covers the project's own operations, the whole page tree and the operations of each
        /// document definition, batch definition and output type.
        /// </summary>
        public void WriteSettingsCounters(string path)
        {
            WriteSettingsCounters(path, Operations);
            WritePagesCounters(path, Pages);
            foreach (DocumentDefinition definition in Documents)
                WriteSettingsCounters(path, definition.Operations);
            foreach (BatchDefinition definition in Batches)
                WriteSettingsCounters(path, definition.Operations);
            foreach (OutputType type in OutputTypes)
                WriteSettingsCounters(path, type.Operations);
        }

        /// <summary>
        /// Only SetCounterSettings entries are written, each as SetCounter.&lt;guid&gt;.counter
        /// with its value and stamp; other settings are skipped.
        /// </summary>
        private void WriteSettingsCounters(string path, IPSxCore.SettingsCollection settings)
        {
            foreach (Settings setting in settings)
                if (setting is DraneTia.SetCounterSettings)
                {
                    var counter = setting as DraneTia.SetCounterSettings;
                    WriteCounter(path, "SetCounter." + counter.Guid + ".counter", counter.Value, counter.Stamp);
                }
        }

        /// <summary>
        /// Recursive walk through the page tree; a null collection ends that branch.
        /// </summary>
        private void WritePagesCounters(string path, PageDefinitionCollection pages)
        {
            if (pages == null)
                return;
            foreach (PageDefinition definition in pages)
            {
                WriteSettingsCounters(path, definition.Operations);
                WritePagesCounters(path, definition.Pages);
            }
        }
        #endregion

    }

    #endregion
}
