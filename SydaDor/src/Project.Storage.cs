/*
 * Serializes a project to XML, detects unsaved edits by hashing that XML, and loads the project
 * back while pushing its parameters and user settings into the global SystemVariables. Load sets
 * Current and Core.Context before reading, so later GetParameter lookups use the project being
 * loaded. After loading it re-saves upgraded or unsafe files and takes the footprint that
 * HasChanges and HasLimitedChanges compare against. BeginEdit, CancelEdit and EndEdit share _guid,
 * which names a temporary backup of the project directory. Rename moves the project and cache
 * directories and then saves, and Unload disposes settings and clears the global state that Load
 * set.
 */
using RenvaVel;
using IPSxCore;
using IPSxCore.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;

namespace SydaDor
{
   public partial class Project : HierarchicalData, IContext, INotifyPropertyChanged
    {
        #region Save
        /// <summary>
        /// Writes one Project element with its attributes first and then its child elements in a
        /// fixed order. alternateName and alternateGuid replace the display name and guid in the
        /// output, and isLimited is passed on to the operation, document and batch collections.
        /// When Version is 0, the method returns before writing anything, so the caller gets no
        /// Project element.
        /// </summary>
        private void Write(XmlWriter xml, string alternateName = null, string alternateGuid = null, bool isLimited = false)
        {
            if (Version == 0)
                return;
            // Every project written here is stamped as version 7, both on the object and in the
            // "version" attribute, whatever version was read.
            Version = 7;
            xml.WriteStartElement("Project");
            if (alternateGuid == null)
                alternateGuid = Guid.ToString();
            // "safe" is always written as true; Load re-saves a project whose Safe flag is false.
            xml.WriteAttributeString("safe", "true");
            xml.WriteAttributeString("version", 7.ToString());
            xml.WriteAttributeString("guid", alternateGuid);
            if (!String.IsNullOrEmpty(_icon))
                xml.WriteAttributeString("icon", _icon);
            if (_culture != null)
                xml.WriteAttributeString("culture", _culture.Code);
            xml.WriteAttributeString("createdby", CreationUser);
            // The "o" round-trip format gives an ISO 8601 timestamp, which GetModificationDate
            // reads back with DateTime.Parse.
            xml.WriteAttributeString("createdon", CreationDateTime.ToString("o"));
            xml.WriteAttributeString("modifiedby", ModificationUser);
            xml.WriteAttributeString("modifiedon", ModificationDateTime.ToString("o"));
            // The "D" enum format writes the numeric value rather than the member name, so an enum
            // valued 2 is stored as "2".
            xml.WriteAttributeString("speedometerSize", SpeedometerSize.ToString("D"));
            xml.WriteAttributeString("speedometerLocation", SpeedometerLocation.ToString("D"));
            xml.WriteAttributeString("showSpeedometer", ShowSpeedometer.ToString());
            xml.WriteAttributeString("showDetails", ShowDetails.ToString());
            xml.WriteAttributeString("autoLearning", AutoLearning.ToString());
            xml.WriteAttributeString("invoice", Invoice.ToString());
            // The fingerprint flag is not a stored field; it is computed from the pages each time
            // the project is written.
            var isFingerPrintEnabled = FingerprintIsEnabled(Pages);
            xml.WriteAttributeString("fingerprint", isFingerPrintEnabled.ToString());
            xml.WriteAttributeString("deleteBatch", _deleteBatchOnExport.ToString());
            xml.WriteAttributeString("resetdocumentcounter", IsResetDocumentCounterOnNewBatch.ToString());
            xml.WriteAttributeString("startscanatcreation", IsStartScanAtCreationEnabled.ToString());
            if (_inputType != null)
                xml.WriteAttributeString("input", _inputType.Name);
            if (OutputFormat != null)
                xml.WriteAttributeString("format", OutputFormat.Id);
            if (OutputDestination != null)
            {
                // When a destination has no Id, Name and DisplayName joined by a dash stand in for
                // it. For example, Name "Folder" and DisplayName "Local" give "Folder-Local".
                if (!String.IsNullOrEmpty(OutputDestination.Id))
                    xml.WriteAttributeString("destination", OutputDestination.Id);
                else
                    xml.WriteAttributeString("destination", OutputDestination.Name + "-" + OutputDestination.DisplayName);
            }
            if (alternateName == null)
                alternateName = DisplayName;
            // Writing also updates the global project name, so writing under an alternate name
            // changes SystemVariables.ProjectName as a side effect.
            SystemVariables.ProjectName = alternateName;
            xml.WriteElement("Name", alternateName);
            // Each option becomes its own Option element with a key attribute and the value as its
            // text.
            foreach (var key in Options.Keys)
            {
                xml.WriteStartElement("Option");
                xml.WriteAttribute("key", key);
                xml.WriteValue(Options[key]);
                xml.WriteEndElement();
            }
            xml.WriteElement("Description", Description);
            foreach (InputType it in InputTypes)
                it.Write(xml);
            // The temporary zone is written only in IRISmart mode. Its primary OCR language is
            // reset to the default first, so this write changes the zone itself.
            if (Zone.Temporary != null && SystemVariables.IRISmart())
            {
                Zone.Temporary.OcrSettings.PrimaryLanguage = OcrSettings.DefaultLanguage;
                Zone.Temporary.Write(xml, -1, true);
            }
            Images.Write(xml);
            if (SystemVariables.IRISmart())
                ImageOperations.Write(xml);
            // isLimited reaches only Operations, Documents and Batches; the other collections
            // always write their full content.
            Operations.Write(xml, isLimited);
            Pages.Write(xml);
            Documents.Write(xml, isLimited);
            Batches.Write(xml, isLimited);
            OutputTypes.Write(xml);
            ScriptTypes.Write(xml);
            DataSourceTypes.Write(xml);
            Parameters.Write(xml);
            // ReSharper disable once PossibleNullReferenceException
            if (OutputTypes.Count < 1)
            {
                foreach (var format in OutputFormats)
                    format.Write(xml);
                foreach (var destination in OutputDestinations)
                    destination.Write(xml);
            }
            Activities.Write(xml);
            writeCustomVariables(xml);
            xml.WriteEndElement();
        }

        /// <summary>
        /// Hashes the full XML from Write(false) and compares it ordinally with _footprint. Because
        /// Load calls TakeFootprint at its end, this reports true for any edit that changes the
        /// serialized output after loading.
        /// </summary>
        public bool HasChanges()
        {
            var hash = Crypto.Hash(Write(false));
            return !string.Equals(_footprint, hash, StringComparison.Ordinal);
        }

        /// <summary>
        /// Works like HasChanges, but hashes the limited serialization and compares it with
        /// _limitedFootprint.
        /// </summary>
        public bool HasLimitedChanges()
        {
            var hash = Crypto.Hash(Write(true));
            return !string.Equals(_limitedFootprint, hash, StringComparison.Ordinal);
        }

        public void SaveAs(string path)
        {
            // FilePath is set before saving, so the save targets the new path.
            FilePath = path;
            Save(null, null, true);
        }

        #endregion

        #region Load
        /// <summary>
        /// Clears the project and reads the file at path until the end of the stream, always
        /// reading references. Unlike Load, it does not reset global state or make this project
        /// Current. Errors are logged and rethrown, and the reader is disposed in every case.
        /// </summary>
        public void LoadFrom(string path)
        {
            Clear();
            XmlReader xml = null;
            try
            {
                xml = XmlReader.Create(path);
                while (!xml.EOF)
                    Read(xml, true);
            }
            catch (Exception e)
            {
                Log.TraceException(e);
                throw;
            }
            finally
            {
                xml?.Dispose();
            }
        }

        /// <summary>
        /// Moves the project directory to the projects root under the new name and moves the cache
        /// directory to the cache root. It then updates the name and path, saves, optionally saves
        /// the node tree, and raises a refresh event. isCurrent controls whether global cache paths
        /// and the last-project user setting follow the rename.
        /// </summary>
        public void Rename(string name, bool isCurrent, Node root = null)
        {
            var projects = SystemVariables.GetProjectDir();
            var projectDir = System.IO.Path.GetDirectoryName(FilePath);
            var projectDest = System.IO.Path.Combine(projects, name);
            // A missing project directory is skipped and the rename continues. If the move itself
            // fails, the method prints the error and returns before touching the cache, properties
            // or file.
            if (Directory.Exists(projectDir))
            {
                try
                {
                    Directory.Move(projectDir, projectDest);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return;
                }
            }

            // An empty or missing cache directory is skipped. A failing cache move is not caught
            // here, so it propagates after the project directory has already moved.
            var cacheDir = System.IO.Path.GetDirectoryName(Cache);
            if (!String.IsNullOrEmpty(cacheDir) && Directory.Exists(cacheDir))
            {
                var cacheDest = System.IO.Path.Combine(SystemVariables.CacheRootDirectory, name);
                Directory.Move(cacheDir, cacheDest);
                if (isCurrent)
                    Storage.UpdatePaths(cacheDest);
            }

            // The project file inside the renamed directory is always named project.ipsx. For
            // example, the name "Invoices" gives <projects root>\Invoices\project.ipsx.
            var projectPath = System.IO.Path.Combine(projectDest, "project.ipsx");
            Properties.Name = name;
            Properties.Path = projectPath;
            if (isCurrent)
                SystemVariables.CacheDirectory = System.IO.Path.GetDirectoryName(Cache);
            Save(null, null, true);
            // The node tree is saved only when a root is supplied, and it is saved to the Cache
            // location as it stands after the paths were updated above.
            if (root != null)
                Storage.Save(root, Cache);
            if (isCurrent)
                UserSettings.Current.LastProject = Properties.Name;
            GlobalContext.SendEvent("refresh", this);
        }

        /// <summary>
        /// Reads only the root element's "modifiedon" attribute, without loading the project. It
        /// returns DateTime.MinValue when no path is set, when the root is not a Project element
        /// (compared case-insensitively), when the attribute is empty, or when opening or parsing
        /// fails. Failures are logged and never rethrown.
        /// </summary>
        public DateTime GetModificationDate()
        {
            XmlReader xml = null;
            var result = DateTime.MinValue;
            if (String.IsNullOrEmpty(FilePath))
                return DateTime.MinValue;
            try
            {
                xml = XmlReader.Create(filePath);
                // MoveToContent skips the XML declaration, comments and whitespace, so the root
                // element's attributes can be read.
                if (xml.NodeType != XmlNodeType.Element)
                    xml.MoveToContent();
                if (xml.NodeType == XmlNodeType.Element && String.Compare(xml.Name, "Project", true) == 0)
                {
                    var value = xml.GetAttribute("modifiedon");
                    if (!String.IsNullOrEmpty(value))
                        result = DateTime.Parse(value);
                }
            }
            catch (Exception e)
            {
                Log.TraceException(e);
            }
            finally
            {
                xml?.Dispose();
            }
            return result;
        }
        #endregion

        #region Edit
        /// <summary>
        /// Empties the target with the "*.*" pattern before copying, so the target ends up holding
        /// what the source copied rather than a mix of old and new files.
        /// </summary>
        private static void CopyFiles(string source, string target)
        {
            FileIO.TryDeleteDirectory(target, "*.*");
            FileIO.CopyFiles(source, target);
        }

        /// <summary>
        /// Starts an edit session by taking a fresh _guid and copying the project directory into a
        /// temporary folder named after it. A copy failure is only logged, so the edit proceeds
        /// without a backup.
        /// </summary>
        public void BeginEdit()
        {
            _guid = System.Guid.NewGuid();
            var projectBak = System.IO.Path.Combine(FileIO.GetTempPath(), _guid.ToString());
            try
            {
                // CancelEdit and EndEdit rebuild this path from _guid, so _guid must not change
                // until one of them runs.
                CopyFiles(SystemVariables.GetProjectDirectory(), projectBak);
            }
            catch (Exception e)
            {
                Log.TraceException(e);
            }
        }

        /// <summary>
        /// Restores the backup over the project directory when one exists and then reloads. Without
        /// a backup, it only reloads whatever is currently on disk.
        /// </summary>
        public void CancelEdit()
        {
            var path = System.IO.Path.Combine(FileIO.GetTempPath(), _guid.ToString());
            if (Directory.Exists(path))
                CopyFiles(path, SystemVariables.GetProjectDirectory());
            // Load resets global state and re-reads the project file, so in-memory edits are
            // discarded even when no files were restored.
            Load();
        }

        /// <summary>
        /// Ends an edit session by deleting the backup folder; the project directory itself is left
        /// as it is.
        /// </summary>
        public void EndEdit()
        {
            var path = System.IO.Path.Combine(FileIO.GetTempPath(), _guid.ToString());
            if (Directory.Exists(path))
                FileIO.TryDeleteDirectory(path, "*.*");
        }
        #endregion

        #region Unload
        /// <summary>
        /// Returns false when no project is current; otherwise it unloads the current project and
        /// returns true.
        /// </summary>
        public static bool UnloadCurrent()
        {
            if (Current == null)
                return false;
            Current.Unload();
            return true;
        }

        /// <summary>
        /// Disposes the settings objects held by input types, output destinations and output
        /// formats before clearing their collections. It then clears flows, node trees, default
        /// indexing types and the expression helper, and detaches this project from the global
        /// contexts.
        /// </summary>
        private void Unload()
        {
            if (InputTypes != null && InputTypes.Any())
            {
                // The null-conditional disposal skips entries that have no settings object.
                foreach (var it in InputTypes)
                    it.Settings?.Dispose();
                InputTypes.Clear();
            }
            if (OutputTypes != null && OutputTypes.Any())
            {
                foreach (var ot in OutputTypes)
                {
                    if (ot.Destinations != null && ot.Destinations.Any())
                    {
                        foreach (var d in ot.Destinations)
                            d.Settings?.Dispose();
                        ot.Destinations.Clear();
                    }
                    if (ot.Formats != null && ot.Formats.Any())
                    {
                        foreach (var f in ot.Formats)
                            f.Settings?.Dispose();
                        ot.Formats.Clear();
                    }
                }
                OutputTypes.Clear();
            }
            // Null entries in flows are skipped rather than failing the unload.
            foreach (var flow in flows)
                flow?.Clear();
            Core.Context = null;
            if (Node.Pending != null && Node.Pending.ChildCount > 0)
                Node.Pending.Clear();
            if (Node.Master.ChildCount > 0)
                Node.Master.Clear();
            // The stealth master tree is cleaned through CleanUpChildren rather than Clear.
            if (Node.StealthMaster.HasChildren())
                Node.StealthMaster.CleanUpChildren(true, true);
            IndexingTypeCollection.ClearDefault();
            var context = DataSourceContext.Instance;
            context.ExpressionHelper = null;
            Context = null;
            // Clearing _current is the last step, so Current still refers to this project while
            // the collections and nodes above are being cleared.
            _current = null;
        }
        #endregion

        #region Load
        /// <summary>
        /// Loads this project from filePath as the current project. isReadingReferences is passed
        /// to each Read call.
        /// </summary>
        public void Load(bool isReadingReferences = true)
        {
            // Global state is reset and cleared before reading. Current and Core.Context are set
            // to this project, and the parameter lookups below go through Current.
            GlobalContext.Instance.Initialize();
            SystemVariables.Reset();
            Clear();
            Core.Context = this;
            Current = this;
            XmlReader xml = null;
            try
            {
                xml = XmlReader.Create(filePath);
                xml.MoveToContent();
                // Read is called until the reader reaches the end of the file, so each call is
                // expected to consume at least one node.
                while (!xml.EOF)
                    Read(xml, isReadingReferences);
                SystemVariables.ProjectName = DisplayName;
                // When several batches are marked as default, the last one found in the loop sets
                // the default batch type. With no batch collection at all, the types context
                // default is used.
                if (Batches == null)
                {
                    IndexingTypeCollection.DefaultBatchType = TypesContext.DefaultBatchType;
                }
                else
                {
                    foreach (var batch in Batches)
                    {
                        if (batch.IsDefault)
                            IndexingTypeCollection.DefaultBatchType = batch.IndexingType;
                    }
                }
                // Document defaults follow the same rule: the last document marked IsDefault wins,
                // and a missing collection falls back to the types context default.
                if (Documents == null)
                {
                    IndexingTypeCollection.DefaultDocumentType = TypesContext.DefaultDocumentType;
                }
                else
                {
                    foreach (var document in Documents)
                    {
                        if (document.IsDefault)
                            IndexingTypeCollection.DefaultDocumentType = document.IndexingType;
                    }
                }
                // For the three binarization settings, a user setting takes precedence over the
                // project parameter through ??. For example, if the user has "No" and the project
                // has "Yes", smoothing ends up false.
                var param = UserSettings.Current.BinarizationSmoothing ?? Current.GetParameter("BinarizationSmoothing");
                if (param != null)
                    SystemVariables.BinarizationSmoothing = param == "Yes";
                param = UserSettings.Current.BinarizationThreshold ?? Current.GetParameter("BinarizationThreshold");
                // A threshold that is not a valid integer leaves the previous global value
                // unchanged.
                if (param != null && int.TryParse(param, out var i))
                    SystemVariables.BinarizationThreshold = i;
                param = UserSettings.Current.BinarizationAdvanced ?? Current.GetParameter("BinarizationAdvanced");
                if (param != null)
                    SystemVariables.BinarizationAdvanced = param == "Yes";
                // For the settings that follow, the user value is applied first and a project
                // parameter, when present, overrides it. For example, if the user has true and the
                // project has "No", ScanAfterValidation ends up false.
                if (UserSettings.Current.ScanAfterValidation != null)
                    SystemVariables.ScanAfterValidation = UserSettings.Current.ScanAfterValidation.Value;
                param = Current.GetParameter("ScanAfterValidation");
                // The comparison is ordinal and case-sensitive, so only the exact text "Yes" gives
                // true; "yes" or "True" give false.
                if (param != null)
                    SystemVariables.ScanAfterValidation = param == "Yes";
                if (UserSettings.Current.StrictIndexEvaluation != null)
                    SystemVariables.StrictIndexEvaluation = UserSettings.Current.StrictIndexEvaluation.Value;
                param = Current.GetParameter("StrictIndexEvaluation");
                if (param != null)
                    SystemVariables.StrictIndexEvaluation = param == "Yes";
                if (UserSettings.Current.StrictIndexValidation != null)
                    SystemVariables.StrictIndexValidation = UserSettings.Current.StrictIndexValidation.Value;
                param = Current.GetParameter("StrictIndexValidation");
                if (param != null)
                    SystemVariables.StrictIndexValidation = param == "Yes";
                if (UserSettings.Current.AllowSplitMergeInViewer != null)
                    SystemVariables.AllowSplitMergeInViewer = UserSettings.Current.AllowSplitMergeInViewer.Value;
                param = Current.GetParameter("AllowSplitMergeInViewer");
                if (param != null)
                    SystemVariables.AllowSplitMergeInViewer = param == "Yes";
                if (UserSettings.Current.ShowOperationsInNavigation != null)
                    SystemVariables.ShowOperationsInNavigation = UserSettings.Current.ShowOperationsInNavigation.Value;
                param = Current.GetParameter("ShowOperationsInNavigation");
                if (param != null)
                    SystemVariables.ShowOperationsInNavigation = param == "Yes";
                if (UserSettings.Current.FastMode != null)
                    SystemVariables.FastMode = UserSettings.Current.FastMode.Value;
                param = Current.GetParameter("FastMode");
                if (param != null)
                    SystemVariables.FastMode = param == "Yes";
                if (UserSettings.Current.FieldsPanelRefresh != null)
                    SystemVariables.FieldsPanelRefresh = UserSettings.Current.FieldsPanelRefresh.Value;
                param = Current.GetParameter("FieldsPanelRefresh");
                if (param != null)
                    SystemVariables.FieldsPanelRefresh = param == "Yes";
                if (UserSettings.Current.StreamThumbnails != null)
                    SystemVariables.StreamThumbnails = UserSettings.Current.StreamThumbnails.Value;
                param = Current.GetParameter("StreamThumbnails");
                if (param != null)
                    SystemVariables.StreamThumbnails = param == "Yes";
                if (UserSettings.Current.ThumbnailsRendering != null)
                    SystemVariables.ThumbnailsRendering = UserSettings.Current.ThumbnailsRendering.Value;
                param = Current.GetParameter("ThumbnailsRendering");
                if (param != null)
                    SystemVariables.ThumbnailsRendering = param == "Yes";
                if (UserSettings.Current.NoThumbnails != null)
                    SystemVariables.NoThumbnails = UserSettings.Current.NoThumbnails.Value;
                param = Current.GetParameter("NoThumbnails");
                if (param != null)
                    SystemVariables.NoThumbnails = param == "Yes";
                if (UserSettings.Current.DisableRefactorInDesign != null)
                    SystemVariables.DisableRefactorInDesign = UserSettings.Current.DisableRefactorInDesign.Value;
                param = Current.GetParameter("DisableRefactorInDesign");
                if (param != null)
                    SystemVariables.DisableRefactorInDesign = param == "Yes";
                if (UserSettings.Current.DirectLoadIdrs != null)
                    SystemVariables.DirectLoadIdrs = UserSettings.Current.DirectLoadIdrs.Value;
                param = Current.GetParameter("DirectLoadIdrs");
                if (param != null)
                    SystemVariables.DirectLoadIdrs = param == "Yes";
                // The user setting and parameter named CompressImageInPip drive the global
                // CompressTiffInPip flag.
                if (UserSettings.Current.CompressImageInPip != null)
                    SystemVariables.CompressTiffInPip = UserSettings.Current.CompressImageInPip.Value;
                param = Current.GetParameter("CompressImageInPip");
                if (param != null)
                    SystemVariables.CompressTiffInPip = param == "Yes";
                if (UserSettings.Current.OldOutputFormat != null)
                    SystemVariables.OldOutputFormat = UserSettings.Current.OldOutputFormat.Value;
                param = Current.GetParameter("OldOutputFormat");
                if (param != null)
                    SystemVariables.OldOutputFormat = param == "Yes";
                if (UserSettings.Current.EnableDragAndDropOnFields != null)
                    SystemVariables.EnableDragAndDropOnFields = UserSettings.Current.EnableDragAndDropOnFields.Value;
                param = Current.GetParameter("EnableDragAndDropOnFields");
                if (param != null)
                    SystemVariables.EnableDragAndDropOnFields = param == "Yes";
                // The remaining flags come from project parameters only. When a parameter is
                // absent, its global value keeps whatever SystemVariables.Reset left.
                param = Current.GetParameter("ShowLogs");
                if (param != null)
                    SystemVariables.ShowLogs = param == "Yes";
                param = Current.GetParameter("ImportPdfAnnotations");
                if (param != null)
                    SystemVariables.ImportPdfAnnotations = param == "Yes";
                param = Current.GetParameter("DataExtractMultiStream");
                if (param != null)
                    SystemVariables.DataExtractMultiStream = param == "Yes";
                if (UserSettings.Current.SideName != null)
                    SystemVariables.SideName = UserSettings.Current.SideName.Value;
                param = Current.GetParameter("SideName");
                if (param != null)
                    SystemVariables.SideName = param == "Yes";
                if (UserSettings.Current.SideIcon != null)
                    SystemVariables.SideIcon = UserSettings.Current.SideIcon.Value;
                param = Current.GetParameter("SideIcon");
                if (param != null)
                    SystemVariables.SideIcon = param == "Yes";
                param = Current.GetParameter("ShowRename");
                if (param != null)
                    SystemVariables.ShowRename = param == "Yes";
                param = Current.GetParameter("ResetTypeOnSplit");
                if (param != null)
                    SystemVariables.ResetTypeOnSplit = param == "Yes";
                param = Current.GetParameter("ResetFieldsOnSplit");
                if (param != null)
                    SystemVariables.ResetFieldsOnSplit = param == "Yes";
                param = Current.GetParameter("ResetTargetOnMerge");
                if (param != null)
                    SystemVariables.ResetTargetOnMerge = param == "Yes";
                // The fingerprint timeout and confidence are set only from valid integers; any
                // other text leaves them unchanged.
                param = Current.GetParameter("FingerPrintTimeOut");
                if (param != null && int.TryParse(param, out i))
                    SystemVariables.FingerPrintTimeOut = i;
                param = Current.GetParameter("FingerPrintConfidence");
                if (param != null && int.TryParse(param, out i))
                    SystemVariables.FingerPrintConfidence = i;
                param = Current.GetParameter("CacheDataSource");
                if (param != null)
                    SystemVariables.CacheDataSource = param == "Yes";
                param = Current.GetParameter("SelectText");
                if (param != null)
                    SystemVariables.SelectText = param == "Yes";
                param = Current.GetParameter("DeleteBatchOnExport");
                if (param != null)
                    SystemVariables.DeleteBatchOnExport = param == "Yes";
                param = Current.GetParameter("AutoSelect");
                if (param != null)
                    SystemVariables.AutoSelect = param == "Yes";
                param = Current.GetParameter("RemoveTabs");
                if (param != null)
                    SystemVariables.RemoveTabs = param == "Yes";
                param = Current.GetParameter("AlwaysBinarize");
                if (param != null)
                    SystemVariables.AlwaysBinarize = param == "Yes";
                param = Current.GetParameter("AutoRotateAllImages");
                if (param != null)
                    SystemVariables.AutoRotateAllImages = param == "Yes";
                param = Current.GetParameter("ImageSplitMultipageSeparation");
                if (param != null)
                    SystemVariables.ImageSplitMultipageSeparation = param == "Yes";
                param = Current.GetParameter("CollisionHandlingAppend");
                if (param != null)
                    SystemVariables.CollisionHandlingAppend = param == "Yes";
                // Unlike the flags, the converter path is assigned even when the parameter is
                // absent, so it can become null.
                SystemVariables.PdfConverterExe = Current.GetParameter("PDFConverterExe");
                param = Current.GetParameter("InputFileTimeout");
                if (param != null && int.TryParse(param, out i))
                    SystemVariables.InputFileTimeout = i;
                param = Current.GetParameter("Threads");
                if (param != null && int.TryParse(param, out i))
                    SystemVariables.Threads = i;
                param = Current.GetParameter("SkipWebVerify");
                if (param != null)
                    SystemVariables.SkipWebVerify = param == "Yes";
                string scannerTimeout = Current.GetParameter("ScannerTimeout");
                // The scanner timeout keeps the original text when it parses as an integer and
                // falls back to "1" otherwise. For example, "30" stays "30", while "abc" or a
                // missing parameter give "1".
                SystemVariables.ScannerTimeout = !string.IsNullOrEmpty(scannerTimeout) && int.TryParse(scannerTimeout, out int time) ? scannerTimeout : "1";
                // Big document export fixes one PDF thread and a 300000000 memory cap and ignores
                // the memory parameters. Otherwise the thread count is 0 and the cap comes from
                // the parameter, with 500000000 as the default.
                if (Current.Parameters.FindParameter("BigDocumentExport", "Yes"))
                {
                    SystemVariables.OutputDocumentPdfThreadCount = 1;
                    SystemVariables.OutputDocumentMaximumMemoryConsumption = 300000000;
                }
                else
                {
                    SystemVariables.OutputDocumentPdfThreadCount = 0;
                    param = Current.GetParameter("OutputDocumentMaximumMemoryConsumption");
                    // ulong.Parse and uint.Parse throw on non-numeric text, and that exception is
                    // logged and rethrown by the catch below, ending the load.
                    SystemVariables.OutputDocumentMaximumMemoryConsumption = param == null ? 500000000 : ulong.Parse(param);
                    param = Current.GetParameter("OutputDocumentThreadMemoryUsage");
                    if (param != null)
                        SystemVariables.OutputDocumentThreadMemoryUsage = uint.Parse(param);
                    param = Current.GetParameter("OutputDocumentThreadMemoryUsageImageLoading");
                    if (param != null)
                        SystemVariables.OutputDocumentThreadMemoryUsageImageLoading = uint.Parse(param);
                }

                param = Current.GetParameter("OutputImageResolution");
                if (param != null)
                {
                    SystemVariables.OutputImageResolution = uint.Parse(param);
                }
                else
                {
                    // An absent resolution parameter resets the value to 0 rather than keeping an
                    // earlier value.
                    SystemVariables.OutputImageResolution = 0;
                }
                
                // When the assembly name is IPSxForXtract, every activity is assigned to the
                // supervisors group, and any input type other than InputFile or InputScan is
                // cleared.
                if (SystemVariables.AssemblyName == "IPSxForXtract")
                {
                    foreach (var activity in Activities)
                    {
                        if (activity.AuthorizedGroup != Group.SupervisorsId)
                            activity.AuthorizedGroup = Group.SupervisorsId;
                    }
                    if (InputType != null && InputType.Name != "InputFile" && InputType.Name != "InputScan")
                        InputType = null;
                }
                // Only the first batch and first document field definitions are renamed to "Batch"
                // and "Document".
                var batchDef = Children.OfType<BatchFieldsDefinition>().FirstOrDefault();
                if (batchDef != null)
                    batchDef.Definition.DisplayName = "Batch";
                var docDef = Children.OfType<DocumentFieldsDefinition>().FirstOrDefault();
                if (docDef != null)
                    docDef.Definition.DisplayName = "Document";
                // Event handlers are rebuilt on each load from folders under <project
                // path>\Plugins. A folder is considered only when its name starts with "mcxxe",
                // compared case-insensitively.
                EventHandlers = new List<CsEventHandler>();
                var handlerPath = System.IO.Path.Combine(Path, "Plugins");
                if (Directory.Exists(handlerPath))
                {
                    var directories = new List<string>(Directory.EnumerateDirectories(handlerPath));
                    foreach (string folder in directories)
                    {
                        string handlerName = System.IO.Path.GetFileName(folder);
                        if (String.IsNullOrEmpty(handlerName) || !handlerName.StartsWith("mcxxe", StringComparison.InvariantCultureIgnoreCase)) continue;
                        CsEventHandler eventHandler = new CsEventHandler { Target = handlerName };
                        // A handler is kept only when both loading and initialization with "EN"
                        // succeed. Failed handlers are dropped without an error.
                        if (eventHandler.Load() && eventHandler.Initialize("EN"))
                            EventHandlers.Add(eventHandler);
                    }
                }

                ReadSettingsCounter();
                SetCultureAsGlobal();
                Refresh();
            }
            catch (Exception e)
            {
                Log.TraceException(e);
                throw;
            }
            finally
            {
                xml?.Dispose();
            }
            // Saving and taking the footprint happen after the reader is disposed. An upgraded or
            // unsafe project is rewritten at once, and the footprint then matches what is on disk,
            // so HasChanges starts out false.
            if (Upgrade || !Safe)
                Save(null, null, true);
            TakeFootprint();
        }
        #endregion

        #region Validation
        /// <summary>
        /// Returns true only when every ScriptType among the script children is user-validated.
        /// Children of other types are ignored, and a null or empty collection gives true.
        /// </summary>
        public bool ScriptsValidated()
        {
            bool isValidated = true;
            if (ScriptTypes != null && ScriptTypes.Children != null)
            {
                foreach (var item in ScriptTypes.Children)
                {
                    ScriptType script = item as ScriptType;
                    if (script != null)
                    {
                        if (!script.IsUserValidated)
                        {
                            script.IsUserValidated = false;
                            isValidated = false;
                        }
                    }
                }
            }
            return isValidated;
        }
        /// <summary>
        /// Reports whether a response file exists at
        /// &lt;repository&gt;\LocalProjects\Projects\&lt;projectId&gt;.scripts, whatever it
        /// contains.
        /// </summary>
        public bool ScriptAnswered(string projectId)
        {
            return System.IO.File.Exists(System.IO.Path.Combine(SystemVariables.DefaultRepositoryPath, "LocalProjects\\Projects", projectId + ".scripts"));
        }
        /// <summary>
        /// Reads the response file that ScriptsWriteResponse writes. A missing file or text that
        /// does not parse as a boolean gives false.
        /// </summary>
        public bool ScriptResponse(string projectId)
        {
            var commFile = System.IO.Path.Combine(SystemVariables.DefaultRepositoryPath, "LocalProjects\\Projects", projectId + ".scripts");
            bool result;
            if (System.IO.File.Exists(commFile) && Boolean.TryParse(System.IO.File.ReadAllText(commFile), out result))
            {
                return result;
            }
            return false;
        }
        /// <summary>
        /// Marks every ScriptType child as user-validated, so ScriptsValidated returns true
        /// afterwards.
        /// </summary>
        public void ValidateScripts()
        {
            if (ScriptTypes != null && ScriptTypes.Children != null)
            {
                foreach (var item in ScriptTypes.Children)
                {
                    ScriptType script = item as ScriptType;
                    if (script != null)
                    {
                        if (!script.IsUserValidated)
                            script.IsUserValidated = true;
                    }
                }
            }
        }
        /// <summary>
        /// Overwrites the response file with "True" or "False". Boolean.TryParse in ScriptResponse
        /// reads that text back as the same value.
        /// </summary>
        public void ScriptsWriteResponse(string projectId, bool response)
        {
            var commFile = System.IO.Path.Combine(SystemVariables.DefaultRepositoryPath, "LocalProjects\\Projects", projectId + ".scripts");
            System.IO.File.WriteAllText(commFile, response.ToString());
        }
        #endregion

        public string FilePath
        {
            get { return filePath; }
            // Assignment goes through SetFilePath rather than setting filePath directly, while the
            // getter returns the field that Load and GetModificationDate open.
            set { SetFilePath(value); }
        }
    }
}
