/*
 * Builds the project's processing pipelines as nested DataFlow trees and writes each one to a
 * folder as a .flow definition plus a .config settings file. GenerateDataFlow fills slot 0 of
 * flows with a root scanning flow made of input, operations, identification, classification and
 * indexing stages. It saves that tree, then calls RefactorDataFlow, which splits it into the
 * standalone _scanFlow and a post-scanning flow in slot 2. The export methods rebuild slot 1. The
 * remaining members forward batch and counter work to ManagedProjectServiceFacade or to per-type
 * helpers, and Search looks for another item with a given display name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using IPSxCore;
using IPSxCore.Expression;
using DraneTia;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    public partial class Project : HierarchicalData, IContext, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Splits the scanning tree in flows[0] into two pipelines, so GenerateDataFlow(path,
        /// files) must have filled that slot first. The input plugins, then one enqueue step, form
        /// _scanFlow. The post-scanning flow in slot 2 gets a dequeue subflow, the remaining
        /// operations, and the identification, classification and indexing subflows found in the
        /// scanning tree. The method throws if the root is missing or empty, if no "input" child
        /// exists, or if "operations" exists but does not start with an OperationStackSettings.
        /// </summary>
        public void RefactorDataFlow()
        {
            // remove expend dataflow
            ClearFlows(2);

            // Slot 0 holds the root built by GenerateDataFlow; an empty slot or a root without
            // children stops the split here.
            DataFlow scanningFlow = flows[0].FirstOrDefault();
            if (scanningFlow == null || scanningFlow.ChildCount == 0)
                throw new Exception("Invalid dataflow");

            // free scanflow befor create a new one
            _scanFlow?.Free(true);

            // create scanflow
            _scanFlow = new ScanFlow("PureScan", false);

            // create postscanning dataflow
            DataFlow postscanningflow = new DataFlow();
            // The post-scanning root is registered in slot 2, where GenerateDataFlow reads it back
            // to save it.
            flows[2].Add(postscanningflow);

            // add dequeuedone
            DataFlow dequeuedone = new DataFlow("dequeuenode", true);
            // The dequeue subflow is added before any other stage, so it comes first in the
            // post-scanning flow.
            Settings settings = PluginManager.GetFactory("DequeueNodeProcessedFactory").CreateSettings();
            dequeuedone.AddPlugin(settings);
            postscanningflow.AddDataFlow(dequeuedone);


            // Names are compared case-insensitively; "input" is the subflow name GenerateDataFlow
            // gives the input stage.
            DataFlow inputflow = scanningFlow.Children.FirstOrDefault(t => t is DataFlow && string.Equals(t.Name,
                "input", StringComparison.InvariantCultureIgnoreCase)) as DataFlow;
            if (inputflow == null)
                throw new Exception("No Input plugin found in dataflow during RefactorDataflow");
            // The foreach casts every child to Settings, so a child of another type makes this
            // throw InvalidCastException.
            foreach (Settings setting in inputflow.Children)
            {
                _scanFlow.AddPlugin(setting);
            }

            // The settings variable is reused to hold the lookup result before it is narrowed to
            // DataFlow.
            settings =
                scanningFlow.Children.FirstOrDefault(t => t is DataFlow && string.Equals(t.Name, "operations", StringComparison.InvariantCultureIgnoreCase));
            DataFlow operations = settings as DataFlow;
            if (operations != null)
            {
                DataFlow operationsflow = new DataFlow();
                // The first child of the operations stage is taken as the image-processing stack
                // whose values the enqueue step takes over.
                OperationStackSettings imageProcessing =
                    operations.Children.FirstOrDefault() as OperationStackSettings;
                if(imageProcessing == null)
                    throw new Exception("No Image Processing as first child of Operations during RefactorDataflow");
                EnqueueNodeToProcessSettings equeue =
                    PluginManager.GetFactory("EnqueueNodeToProcessFactory").CreateSettings() as EnqueueNodeToProcessSettings;
                if (equeue == null)
                    throw new Exception("Error during create settings EnqueueNodeToProcess");
                // The enqueue settings receive the values of that first stack and become the last
                // plugin of _scanFlow, after every input plugin.
                equeue.Copy(imageProcessing);
                _scanFlow.AddPlugin(equeue);

                // Skip(1) leaves out the stack already folded into the enqueue step; the rest run
                // in the post-scanning flow in their original order.
                foreach (Settings child in operations.Children.Skip(1))
                {
                    operationsflow.AddPlugin(child);
                }
                postscanningflow.AddDataFlow(operationsflow);
            }

            // Identification, classification and indexing are appended in that order when present.
            // A missing stage is skipped without error, unlike a missing input stage.
            settings = scanningFlow.Children.FirstOrDefault(t => t is DataFlow && string.Equals(t.Name, "identification", StringComparison.InvariantCultureIgnoreCase));
            DataFlow identification = settings as DataFlow;
            if (identification != null)
            {
                postscanningflow.AddDataFlow(identification);
            }

            settings = scanningFlow.Children.FirstOrDefault(t => t is DataFlow && string.Equals(t.Name, "classification", StringComparison.InvariantCultureIgnoreCase));
            DataFlow classification = settings as DataFlow;
            if (classification != null)
            {
                postscanningflow.AddDataFlow(classification);
            }

            settings = scanningFlow.Children.FirstOrDefault(t => t is DataFlow && string.Equals(t.Name, "indexing", StringComparison.InvariantCultureIgnoreCase));
            DataFlow indexing = settings as DataFlow;
            if (indexing != null)
            {
                postscanningflow.AddDataFlow(indexing);
            }
        }

        /// <summary>
        /// Does nothing when no input type is set. It clears the error list and refreshes the data
        /// context with false, then either hands off to the auto-learning generator or rebuilds
        /// slot 0 from scratch. After saving scanning.flow and scanning.config it runs
        /// RefactorDataFlow and saves the post-scanning and scan flows beside them. Invalid Naming,
        /// Format, Formula and Condition expressions on documents, batches and fields are collected
        /// into errors; the build continues.
        /// </summary>
        public void GenerateDataFlow(string path, string[] files)
        {
            if (_inputType == null)
                return;

            errors = new System.Collections.ObjectModel.ObservableCollection<CompilationError>();

            UpdateDataContext(false);

            SetIndexingTypes();

            if (AutoLearning)
            {
                GenerateDataFlowForAutoLearning(path);
                return;
            }

            ClearFlows(0);


            DataFlow rootflow = new DataFlow();
            flows[0].Add(rootflow);

            // Create the input node

            DataFlow inputflow = new DataFlow("input", true);
            // Buffering starts as False, and every later stage carries the condition "!Buffering",
            // so those stages run only while it stays false.
            setVariable(inputflow, "Buffering", "False");
            // An explicit file list gets a fresh InputFile plugin with the paths joined by ";".
            // Otherwise the configured input type's own settings are changed in place and used.
            if (files != null)
            {
                PluginFactory factory = PluginManager.GetFactory("InputFile");
                Settings settings = factory.CreateSettings();
                settings.SetOption("IncludeFiles", string.Join(";", files));
                settings.SetOption("Threads", Threads.ToString());
                // A JpegQuality of -1 means unset, and the option is then left out.
                if (JpegQuality != -1)
                {
                    settings.SetOption("PDFJPEGQuality", JpegQuality.ToString());
                }
                var pdfResolution = _inputType?.Settings.GetOption("PDFResolution");
                if (!string.IsNullOrEmpty(pdfResolution))
                {
                    settings.SetOption("PDFResolution", pdfResolution);
                }
                inputflow.AddPlugin(settings);
            }
            else
            {
                _inputType.Settings.SetOption("Threads", Threads.ToString());
                if (JpegQuality != -1)
                {
                    _inputType.Settings.SetOption("PDFJPEGQuality", JpegQuality.ToString());
                }
                inputflow.AddPlugin(_inputType.Settings);

            }
            rootflow.AddDataFlow(inputflow);

            // The fingerprints file is written into the target folder so that ExtractFingerprint
            // operations can point at it through "alternatePath". It is deleted with
            // FileIO.TryDelete once the operations stage has been built.
            string fingerprintsPath = System.IO.Path.Combine(path, "fingerprints.ips");
            this.GenerateFingerprints(fingerprintsPath);
            //Operation
            if (Operations.Count > 0 || IPSxCore.Feature.IsDemo || SystemVariables.IRISmart())
            {
                // Built when the project has operations, runs as a demo, or
                // SystemVariables.IRISmart() holds.
                DataFlow operations = new DataFlow("operations", true);
                if (Feature.IsDemo)
                {
                    // In demo mode the stamp stack is added before any user operation, and only
                    // when CreateDemoStampSetting returns one.
                    OperationStackSettings stampSettings = CreateDemoStampSetting();
                    if (stampSettings != null)
                        addOperation(operations, stampSettings);
                }
                Settings imageProcSettings = null;
                // When several operations are named ImageProcessing, the last one is kept, because
                // each match overwrites imageProcSettings.
                foreach (Settings setting in Operations)
                {
                    if (setting.Name.Equals("ExtractFingerprint", StringComparison.InvariantCultureIgnoreCase))
                    {
                        setting.SetOption("alternatePath", fingerprintsPath);
                    }
                    addOperation(operations, setting);
                    if (setting.Name.Equals("ImageProcessing", StringComparison.InvariantCultureIgnoreCase))
                    {
                        imageProcSettings = setting;
                    }
                }
                if (SystemVariables.IRISmart() && !Current.DisplayName.Contains("ID"))
                {
                    // The ref overload may supply or change the settings. They are appended only
                    // when no ImageProcessing operation existed, since an existing one is already
                    // in the operations flow.
                    bool existingImageProcessing = imageProcSettings != null;
                    GenerateDataFlow(ref imageProcSettings);
                    if (!existingImageProcessing)
                        addOperation(operations, imageProcSettings);
                }
                operations.Condition = new BooleanExpression("!Buffering");
                rootflow.AddDataFlow(operations);
            }
            FileIO.TryDelete(fingerprintsPath);

            //IDENTIFICATION
            if (Pages.Count > 0)
            {
                // PageTypePreview starts as an empty string literal, each page subflow follows,
                // and Page.Type then takes whatever value PageTypePreview ends with.
                DataFlow identification = new DataFlow("identification", true);
                setVariable(identification, "PageTypePreview", "\"\"");
                foreach (PageDefinition page in Pages)
                {
                    identification.AddDataFlow(GenerateDataFlow(page));
                }
                setVariable(identification, "Page.Type", "PageTypePreview");
                identification.Condition = new BooleanExpression("!Buffering");
                rootflow.AddDataFlow(identification);
            }

            //CLASSIFICATION
            DataFlow classification = new DataFlow("classification", true);
            // The preview variables are expression text: an empty string literal for the type and
            // the current Document.Count for the count.
            setVariable(classification, "DocumentTypePreview", "\"\"");
            setVariable(classification, "DocumentCountPreview", "Document.Count");
            foreach (DocumentDefinition document in Documents)
            {
                if (document.IndexingType.Naming != null && document.IndexingType.Naming.HasError)
                    errors.Add(new CompilationError(document, String.Format(LocalizeDictionary.GetString("InvalidExpression0"), document.IndexingType.Naming.Expression)));

                foreach (FieldDescriptor fd in document.IndexingType.Fields)
                {
                    if (fd.Format != null && fd.Format.HasError)
                        errors.Add(new CompilationError(fd, String.Format(LocalizeDictionary.GetString("InvalidExpression0"), fd.Format.Expression)));
                    if (fd.Formula != null && fd.Formula.HasError)
                        errors.Add(new CompilationError(fd, String.Format(LocalizeDictionary.GetString("InvalidExpression0"), fd.Formula.Expression)));
                    if (fd.Condition != null && fd.Condition.HasError)
                        errors.Add(new CompilationError(fd, String.Format(LocalizeDictionary.GetString("InvalidExpression0"), fd.Condition.Expression)));
                }

                // A document with an empty condition gets no preview part, so it never becomes
                // DocumentTypePreview.
                BooleanExpression condition = document.Condition;
                if (condition != null && !string.IsNullOrEmpty(condition.Expression))
                {
                    if (condition.HasError)
                        errors.Add(new CompilationError(document, String.Format(LocalizeDictionary.GetString("InvalidExpression0"), condition.Expression)));

                    DataFlow part = new DataFlow(document.DisplayName);
                    // Each part fires only while DocumentTypePreview is still empty, so the first
                    // matching document in Documents order wins. For example, if A and B both
                    // match, A sets "A" and B's guard fails. The winner also adds one to
                    // DocumentCountPreview.
                    part.Condition = new BooleanExpression("IsNullOrEmpty(DocumentTypePreview) && (" + condition.Expression + ")");
                    setVariable(part, "DocumentTypePreview", "\"" + document.DisplayName + "\"");
                    setVariable(part, "DocumentCountPreview", "DocumentCountPreview + 1");
                    classification.AddDataFlow(part);
                }
            }

            // Counts the parts added in the batch and per-type passes. The document preview parts
            // above are not counted, although each document with a condition is counted again in
            // the pass at 283.
            int classifCount = 0;
            foreach (BatchDefinition batch in Batches)
            {
                if (batch.IndexingType.Naming != null && batch.IndexingType.Naming.HasError)
                    errors.Add(new CompilationError(batch, String.Format(LocalizeDictionary.GetString("InvalidExpression0"), batch.IndexingType.Naming.Expression)));

                foreach (FieldDescriptor fd in batch.IndexingType.Fields)
                {
                    if (fd.Format != null && fd.Format.HasError)
                        errors.Add(new CompilationError(fd, String.Format(LocalizeDictionary.GetString("InvalidExpression0"), fd.Format.Expression)));
                    if (fd.Formula != null && fd.Formula.HasError)
                        errors.Add(new CompilationError(fd, String.Format(LocalizeDictionary.GetString("InvalidExpression0"), fd.Formula.Expression)));
                    if (fd.Condition != null && fd.Condition.HasError)
                        errors.Add(new CompilationError(fd, String.Format(LocalizeDictionary.GetString("InvalidExpression0"), fd.Condition.Expression)));
                }
                BooleanExpression condition = batch.Condition;
                if (!string.IsNullOrEmpty(condition?.Expression))
                {
                    if (condition.HasError)
                        errors.Add(new CompilationError(batch, String.Format(LocalizeDictionary.GetString("InvalidExpression0"), condition.Expression)));

                    DataFlow part = new DataFlow(batch.DisplayName);
                    // Batch conditions are rewritten to read the running preview count. For
                    // example, "Document.Count > 3" becomes "DocumentCountPreview > 3".
                    part.Condition = new BooleanExpression(condition.Expression.Replace("Document.Count", "DocumentCountPreview"));
                    addSeparation(part, batch.IndexingType, true);
                    setVariable(part, "Batch.Type", "\"" + batch.DisplayName + "\"");
                    classification.AddDataFlow(part);
                    classifCount++;
                }
            }

            // Builds a per-batch part keyed on Batch.Type. It is kept only if deleting the first
            // page or batch operations gave it children.
            foreach (BatchDefinition batch in Batches)
            {
                DataFlow part =
                    new DataFlow(batch.DisplayName, "Batch.Type == \"" + batch.DisplayName + "\"");
                if (batch.DeleteFirstPage)
                {
                    // The delete condition targets pages with Page.Index below 2 in the document
                    // with Document.Index below 2.
                    addDeletePage(part, "(Page.Index < 2) && (Document.Index < 2)");
                }
                addOperations(part, batch.Operations);
                if (part.ChildCount > 0)
                {
                    classification.AddDataFlow(part);
                    classifCount++;
                }
            }

            foreach (DocumentDefinition document in Documents)
            {
                if (!string.IsNullOrEmpty(document.Condition?.Expression))
                {
                    // Keyed on the preview type chosen at 230, this part applies the document's
                    // separation and fixes Document.Type to its display name.
                    DataFlow part =
                        new DataFlow(document.DisplayName,
                            "DocumentTypePreview == \"" + document.DisplayName + "\"");
                    addSeparation(part, document.IndexingType, false);
                    setVariable(part, "Document.Type", "\"" + document.DisplayName + "\"");
                    classification.AddDataFlow(part);
                    classifCount++;
                }
            }

            foreach (DocumentDefinition document in Documents)
            {
                DataFlow part =
                    new DataFlow(document.DisplayName, "Document.Type == \"" + document.DisplayName + "\"");
                if (document.DeleteFirstPage)
                {
                    // The page-index threshold depends on Image.Front, using 2 or 3 as written in
                    // the expression.
                    addDeletePage(part, "Page.Index < ?(Image.Front, 2, 3)");
                }
                addOperations(part, document.Operations);
                if (part.ChildCount > 0)
                {
                    classification.AddDataFlow(part);
                    classifCount++;
                }
            }

            // The classification stage joins the root only if at least one counted part was added.
            if (classifCount > 0)
            {
                classification.Condition = new BooleanExpression("!Buffering");
                rootflow.AddDataFlow(classification);
            }


            //INDEXING
            DataFlow indexingflow = new DataFlow("indexing", true, LogLevel.Error);
            // EvaluateFields is optional; without its factory the indexing stage is still added,
            // only empty.
            PluginFactory evalFieldsFactory = PluginManager.GetFactory("EvaluateFields");
            if (evalFieldsFactory != null)
            {
                Settings settings = evalFieldsFactory.CreateSettings();
                indexingflow.AddPlugin(settings);
            }
            indexingflow.Condition = new BooleanExpression("!Buffering");
            rootflow.AddDataFlow(indexingflow);


            // The full tree is saved before RefactorDataFlow, which reads slot 0 and rearranges
            // its subflows into the other pipelines.
            rootflow.SaveDefinition(path + "\\scanning.flow");
            rootflow.SaveSettings(path + "\\scanning.config");

            RefactorDataFlow();
            // Slot 2 was just filled by RefactorDataFlow with the post-scanning root; the null
            // checks cover the case where nothing is there.
            DataFlow scanflow = flows[2].FirstOrDefault();
            scanflow?.SaveDefinition(System.IO.Path.Combine(path, "postscanning.flow"));
            scanflow?.SaveSettings(System.IO.Path.Combine(path, "postscanning.config"));
            _scanFlow?.SaveDefinition(System.IO.Path.Combine(path, "scanflow.flow"));
            _scanFlow?.SaveSettings(System.IO.Path.Combine(path, "scanflow.config"));
        }

        /// <summary>
        /// Builds a one-output export flow. The format plugin writes into the cache temp folder,
        /// and the destination plugin reads from that folder, tagged with the format id and its
        /// image mode. When a ConnectorDeleteFile factory is available, a final step clears the
        /// folder. The passed format and destination settings are modified in place.
        /// </summary>
        private IPSxCore.DataFlow GenerateDataFlow(OutputFormat format, OutputDestination destination)
        {
            DataFlow output = new DataFlow(format.Name);
            format.Settings.SetOption("outputType", "temp");
            format.Settings.SetOption("output", SystemVariables.CacheDirectory + "\\temp");
            format.Settings.SetOption("threads", Threads.ToString());
            output.AddPlugin(format.Settings);

            destination.Settings.SetOption("imageMode", imageMode(format.Id).ToString());
            destination.Settings.SetOption("outputType", "temp");
            destination.Settings.SetOption("formatId", format.Id);
            destination.Settings.SetOption("output", SystemVariables.CacheDirectory + "\\temp");
            output.AddPlugin(destination.Settings);

            // Without the cleanup plugin the flow is returned with only the format and destination
            // steps.
            var factory = PluginManager.GetFactory("ConnectorDeleteFile");
            if (factory == null)
                return output;
            Settings settings = factory.CreateSettings();
            settings.SetOption("folderMode", "True");
            settings.SetOption("path", SystemVariables.CacheDirectory + "\\temp");
            output.AddPlugin(settings);

            return output;

        }

        /// <summary>
        /// Rebuilds slot 1 from all output types and saves the first flow returned by Exportation.
        /// First() throws if that sequence is empty.
        /// </summary>
        public void GenerateDataFlowForExportation(string path, bool final = true)
        {
            errors = new System.Collections.ObjectModel.ObservableCollection<CompilationError>();

            ClearFlows(1);
            flows[1].Add(GenerateDataFlow(OutputTypes, final));

            DataFlow d = Exportation.First();
            d.SaveDefinition(path + "\\export.flow");
            d.SaveSettings(path + "\\export.config");
        }

        /// <summary>
        /// Same as the overload above, but for a single format and destination pair.
        /// </summary>
        public void GenerateDataFlowForExportation(string path, OutputFormat format, OutputDestination destination)
        {
            errors = new System.Collections.ObjectModel.ObservableCollection<CompilationError>();

            ClearFlows(1);
            flows[1].Add(GenerateDataFlow(format, destination));

            DataFlow d = Exportation.First();
            d.SaveDefinition(path + "\\export.flow");
            d.SaveSettings(path + "\\export.config");
        }

        /// <summary>
        /// Matches display names case-insensitively and returns the first match, or null when none
        /// matches.
        /// </summary>
        public DataSourceType FindDataSource(string name)
        {
            foreach (DataSourceType dataSource in DataSourceTypes)
            {
                if (dataSource.DisplayName.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    return dataSource;
            }
            return null;
        }

        /// <summary>
        /// Fills the localized counter template with 1, 2, 3 and so on until no data source has
        /// that name. For example, if the names for 1 and 2 are taken, the name for 3 is returned.
        /// The check is case-insensitive through FindDataSource.
        /// </summary>
        public string GetUniqueDataSourceName()
        {
            int count = 1;
            string dataSourceName = string.Format(LocalizeDictionary.GetString("DataSourceCounter"), count++);
            while (FindDataSource(dataSourceName) != null)
                dataSourceName = string.Format(LocalizeDictionary.GetString("DataSourceCounter"), count++);
            return dataSourceName;
        }

        public void DeleteBatch(Guid guid)
        {
            ManagedProjectServiceFacade.BatchDeleteSync(guid);
        }

        public void UpdateBatch(Guid guid, string name, bool hasPages)
        {
            ManagedProjectServiceFacade.UpdateManagedProjectBatch(guid, name, hasPages, null);
        }

        /// <summary>
        /// Does nothing when no managed project is loaded or the batch cannot be found; otherwise
        /// it renames the batch and pushes the update.
        /// </summary>
        public void RenameBatch(Guid guid, string name)
        {
            if (ManagedProjectServiceFacade.ManagedProject == null)
                return;
            ManagedBatch batch = ManagedProjectServiceFacade.GetManagedBatch(guid);
            if (batch == null)
                return;
            batch.Name = name;
            ManagedProjectServiceFacade.UpdateManagedBatch(batch);
        }

        /// <summary>
        /// Skipped during background processing. Otherwise it marks the batch activity Closed for
        /// the current user, labelled with the localized "Separation" text.
        /// </summary>
        public void CloseBatch(Guid guid)
        {
            if (GlobalContext.BackgroundProcessing)
                return;
            ManagedBatch batch = ManagedProjectServiceFacade.GetManagedBatch(guid, true);
            if (batch != null)
                ManagedProjectServiceFacade.UpdateActivity(batch, ActivityStatus.Closed, ProjectManager.CurrentUser.Id, LocalizeDictionary.GetString("Separation"), false);
        }

        /// <summary>
        /// Ignores objects that are not a Node. Variables collected during finalization are added
        /// to the global context's variables.
        /// </summary>
        public void FinalizeCreation(object obj, SetIsCreatingFct setIsCreating = null)
        {
            var node = obj as Node;
            if (node == null)
                return;
            VariableCollection variables = new VariableCollection();
            FinalizeCreation(node, ref variables, setIsCreating);
            GlobalContext.Instance.Variables.Add(variables);
        }

        /// <summary>
        /// Returns early when the node has no item with an indexing type. A batch advances its
        /// counter, loads the counters into variables and, unless its name is fixed, is renamed
        /// from them; it is then synced with the managed project, passing the optional creation
        /// callback. A document only advances its counter.
        /// </summary>
        private void FinalizeCreation(Node node, ref VariableCollection variables, SetIsCreatingFct setIsCreating = null)
        {
            Timer timer = Log.Start("FinalizeCreation");
            IndexingType indexingType = node.GetItemWithFields()?.IndexingType;
            if (indexingType == null)
                return;
            switch (node.Item.Type)
            {
                case ItemType.Batch:
                    IncrementCounter(ItemType.Batch, indexingType.Name);
                    GetCounters(ItemType.Batch, ref variables);
                    if (!node.HasFixedName())
                    {
                        // The name is computed after the counters are loaded, so it reflects the
                        // incremented value, and it is also stored as Batch.Name.
                        string name = GetBatchName(variables);
                        node.Rename(name);
                        variables["Batch.Name"] = name;
                    }
                    if(setIsCreating == null)
                        ManagedProjectServiceFacade.UpdateManagedProjectBatch(node, null);
                    else
                        ManagedProjectServiceFacade.UpdateManagedProjectBatch(node, setIsCreating.Invoke);
                    break;
                case ItemType.Document:
                    IncrementCounter(ItemType.Document, indexingType.Name);
                    break;
            }
            Log.Stop(timer);
        }

        /// <summary>
        /// Dispatches on item type; any type other than Batch or Document yields null.
        /// </summary>
        public string GetName(ItemType type, VariableCollection variables, string kind = null)
        {
            if (type == ItemType.Batch)
                return GetBatchName(variables, kind);
            if (type == ItemType.Document)
                return GetDocumentName(variables, kind);
            return null;
        }

        public void SetCounter(ItemType type, string kind, int value)
        {
            if (type == ItemType.Batch)
                SetBatchCounter(kind, value);
            if (type == ItemType.Document)
                SetDocumentCounter(kind, value);
        }

        /// <summary>
        /// Returns -1 for any type other than Batch or Document.
        /// </summary>
        public int GetCounter(ItemType type, string kind = null)
        {
            if (type == ItemType.Batch)
                return GetBatchCounter(kind);
            if (type == ItemType.Document)
                return GetDocumentCounter(kind);
            return -1;
        }

        public void GetCounters(ItemType type, ref VariableCollection variables, int delta = 0)
        {
            if (type == ItemType.Batch)
                GetBatchCounters(ref variables, delta);
            if (type == ItemType.Document)
                GetDocumentCounters(ref variables, delta);
        }

        public void IncrementCounter(string path, ItemType type, string name)
        {
            Timer timer = Log.Start("IncrementCounter");
            if (type == ItemType.Batch)
                IncrementBatchCounter(path, name);
            if (type == ItemType.Document)
                IncrementDocumentCounter(path, name);
            Log.Stop(timer);
        }

        /// <summary>
        /// Does nothing without a managed project, and the call is skipped when LocalService is
        /// null.
        /// </summary>
        public void IncrementCounter(ItemType type, string name)
        {
            ManagedProject prj = ManagedProjectServiceFacade.ManagedProject;
            if (prj == null)
                return;
            ManagedProjectServiceFacade.LocalService?.IncrementCounter(prj, type, name);
        }

        /// <summary>
        /// Only document counters can be reset; any other type is ignored.
        /// </summary>
        public void ResetCounter(ItemType type)
        {
            if (type == ItemType.Document)
                ResetDocumentCounter();
        }

        /// <summary>
        /// The public form refreshes with true, while GenerateDataFlow refreshes with false.
        /// </summary>
        public void UpdateDataContext()
        {
            UpdateDataContext(true);
        }

        /// <summary>
        /// Treats two items as the same entry when they share a parent and sit at the same index in
        /// its children. It returns false when a parent is null, when the parents differ, or when
        /// the children list is null or empty. It returns true when either item is missing from
        /// that list, so Search skips such items.
        /// </summary>
        private bool Equals(IHierarchicalData item1, IHierarchicalData item2)
        {
            if (item1.Parent == null || item2.Parent == null)
                return false;
            if (item1.Parent != item2.Parent)
                return false;
            if (item1.Parent.Children == null || item1.Parent.Children.Count < 1)
                return false;
            if (item2.Parent.Children == null || item2.Parent.Children.Count < 1)
                return false;
            int index1 = item1.Parent.Children.IndexOf(item1);
            if (index1 < 0)
                return true;
            int index2 = item2.Parent.Children.IndexOf(item2);
            if (index2 < 0)
                return true;
            return ReferenceEquals(item1, item2) || index1 == index2;
        }

        /// <summary>
        /// Finds another item of the same kind whose DisplayName equals name, using a
        /// case-sensitive comparison, and returns the first match, or null if none. Each kind is
        /// checked against its own scope: sibling fields and parameters, all pages via GetPages,
        /// project batches, documents, output types, data sources, scripts and zones.
        /// </summary>
        public IHierarchicalData Search(IHierarchicalData data, string name)
        {
            FieldDescriptor fd = data as FieldDescriptor;
            if (fd?.Parent != null)
            {
                // The loop casts every sibling to FieldDescriptor, so a child of another type
                // under the same parent throws.
                foreach (FieldDescriptor child in fd.Parent.Children)
                {
                    if (!Equals(fd, child))
                        if (child.DisplayName.Equals(name))
                            return child;
                }
            }

            if (data is PageDefinition)
            {
                var list = new List<PageDefinition>();
                GetPages(ref list);
                foreach (PageDefinition page in list)
                {
                    if (!Equals(data, page))
                        if (page.DisplayName.Equals(name))
                            return page;
                }
            }


            if (data is BatchDefinition)
            {
                foreach (BatchDefinition batch in Batches)
                {
                    if (!Equals(data, batch))
                        if (batch.DisplayName.Equals(name))
                            return batch;
                }
            }

            if (data is DocumentDefinition)
            {
                foreach (DocumentDefinition batch in Documents)
                {
                    if (!Equals(data, batch))
                        if (batch.DisplayName.Equals(name))
                            return batch;
                }
            }

            if (data is ProjectParameter)
            {
                foreach (ProjectParameter param in (data as ProjectParameter).Parent.Children)
                {
                    if (!Equals(data, param))
                        if (param.DisplayName.Equals(name))
                            return param;
                }
            }

            if (data is OutputType)
            {
                foreach (OutputType ot in OutputTypes)
                {
                    if (!Equals(data, ot))
                        if (ot.DisplayName.Equals(name))
                            return ot;
                }
            }

            if (data is DataSourceType)
            {
                foreach (DataSourceType ds in DataSourceTypes)
                {
                    if (!Equals(data, ds))
                        if (ds.DisplayName.Equals(name))
                            return ds;
                }
            }

            if (data is ScriptType)
            {
                foreach (ScriptType scriptType in ScriptTypes)
                {
                    if (!Equals(data, scriptType))
                        if (scriptType.DisplayName.Equals(name))
                            return scriptType;
                }
            }

            if (data is Zone)
            {
                foreach (Zone zone in this.GetZones())
                {
                    if (!Equals(data, zone))
                        if (zone.DisplayName.Equals(name))
                            return zone;
                }
            }

            return null;
        }
    }
}
