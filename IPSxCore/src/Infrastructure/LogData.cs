/*
 * Builds and stores the activity log, one text file per day of pipe-separated records in the trace
 * log's folder. A caller creates a LogData subclass, which stamps time and project when it is
 * built, and hands it to Reporting.LogData, which renders Layout and appends the line under a
 * lock. ConvertToCategory and ConvertToActivity turn a script event into the category and optional
 * activity for such a record. Write failures are traced through Log instead of reaching the
 * caller.
 */
using System;
using System.IO;
using IPSx.Api;

namespace IPSxCore
{
    /// <summary>What part of the work an activity-log record is about.</summary>
    public enum ActivityCategory
    {
        /// <summary>
        /// Layout writes the member name of the category, so renaming a member changes the text in
        /// the log files.
        /// </summary>
        Input,
        ImageProcessing,
        Composition,
        Export,
        Summary,
        UndoRedo,
        Manage,
    }

    /// <summary>What an activity-log record reports; ActivityIdEx gives the label of each.</summary>
    public enum ActivityId
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order. Reporting filters on the
        /// member name, so any name ending in "Silently" keeps its records out of the file.
        /// </summary>
        Unknown, InputScan, ScanSummary, Cache, SelectBatch, SelectDocument, SelectPage, ValidateBatch, ValidateDocument,
        ValidatePage, ScanAddNode, ScanRemoveNode, ScanReplaceNode, ScanMoveNode, Fill, ExportSummary, InputScan32,
        InputScanIsis32, InputFile, InputStorage, NullPlugin, ApplyRotation, AutoRotate, Binarize, BlackBorderRemoval,
        ColorDrop, ContrastBrightness, Crop, Deskew, Despeckle, DetectColor, DitherRemoval, DownScale, DummyOperation,
        Greyscale, LineRemoval, Negative, ImageProcessing, Perspective, PunchHoleRemoval, Rotate, Stamp, StampBarcode,
        StampImage, DequeueNodeProcessedFactory, EnqueueNodeToProcessFactory, ConnectorMail, ConnectorBOF,
        ConnectorCopyFile, ConnectorDeleteFile, ConnectorDrareNo, Analyze, ExtractBlank, ExtractColor, ExtractData,
        ExtractFingerprint, Attach, Delete, Undelete, Flag, ReorderPages, Separation, SwapFrontRear, Update,
        HeaderOrFooter, HeaderAndFooters, EvaluateFields, LateSetVariables, SetCounter, SetVariable, OutputPdf, OutputRtf,
        OutputWord, OutputXps, OutputIndexingXml, AdvancedOutputImageFile, OutputImageFile, OutputPrinter,
        DataSourceExcel, DataSourceFolders, DataSourceList, DataSourceOdbc, DataSourceDrareNo, Undo, Redo, StartScanning,
        FinishScanning, StartProcessing, FinishProcessing, SourceFile, NewBatch, NewDocument, NewPage, OpenBatch,
        OpenDocument, OpenPage, UpdateBatch, UpdateDocument, UpdatePage, DeleteBatch, DeleteDocument, DeletePage,
        CloseBatch, CloseDocument, ClosePage, CloseImage, AddNode, RemoveNode, ReplaceNode, MoveNode, ExportBatch,
        ExportDocument, ExportPage, ExportImage, AddSilently, RemoveSilently, ReplaceSilently, ChangeIndex,
        ChangeIndexSilently,
    }

    /// <summary>Where an item or a managed batch stands in its workflow activity.</summary>
    public enum ActivityStatus
    {
        None, Ready, Waiting, Started, Running, InProgress, InProcess, NotInProcess, InService, Busy, Locked, Reserved,
        Paused, Suspended, Submitted, Forwarded, Pass, Approved, Rejected, Skipped, Discarded, Ending, Endingup, Complete,
        Completed, Done, Finished, Closed, Terminated, Cancelled, Outdated, Error, OnError, Failed, RetrievalError,
        AwaitingRetrieval, Ended_Successfully, Ended_InError, Current, EnumActivityStatusNotStarted,
        EnumActivityStatusFinished,
    }

    /// <summary>
    /// One record of the activity log: a line of '|'-separated columns. Subclasses add columns
    /// by overriding Layout.
    /// </summary>
    public abstract class LogData
    {
        protected LogData(ActivityCategory activityCategory, ActivityId? activityId, string projectName)
        {
            // The time is taken when the record is built, not when it is written, so it can be
            // earlier than the write.
            Time = DateTime.Now;
            Category = activityCategory;
            Activity = activityId;
            // A null project falls back to SystemVariables.ProjectName.
            ProjectName = projectName ?? SystemVariables.ProjectName;
        }

        public DateTime Time { get; }
        public ActivityCategory Category { get; }
        public ActivityId? Activity { get; }
        public string ProjectName { get; }

        /// <summary>Time, station, user, project, category and activity label.</summary>
        public virtual string Layout()
        {
            // The label comes from an extension call on string.Empty that takes the activity. A
            // record without an activity ends with an empty column.
            string activity = Activity.HasValue ? string.Empty.ToString(Activity.Value) : string.Empty;
            // Six columns in a fixed order with millisecond time. Subclasses append their columns
            // after these, so anything reading the file depends on this order.
            return $"{Time:yyyy-MM-dd HH:mm:ss.fff}|{SystemVariables.MachineName}|{SystemVariables.UserName}|{ProjectName}|{Category}|{activity}";
        }

        public override string ToString() => Layout();
    }

    /// <summary>Writes activity-log records and maps script events to activities.</summary>
    public static class Reporting
    {
        private static readonly object _lock = new object();

        /// <summary>The activity log of the day, in the log folder.</summary>
        public static string FilePath => Path.Combine(Log.LogDir, "Activity_" + DateTime.Today.ToString("yyyyMMdd") + ".log");

        /// <summary>
        /// Appends the record to the day's activity log. The "...Silently" activities are the
        /// silent variants of their actions and are not written.
        /// </summary>
        public static void LogData(LogData data)
        {
            // A null activity renders as an empty string here, so records without an activity are
            // written. The check uses the enum name: ChangeIndexSilently is skipped while
            // ChangeIndex is kept.
            if (data == null || data.Activity.ToString().EndsWith("Silently")) return;
            try
            {
                // Layout runs outside the lock, so subclass formatting does not hold up other
                // writers.
                string line = data.Layout();
                // The lock keeps lines from concurrent threads of this process from interleaving
                // in the file.
                lock (_lock)
                {
                    // The folder is created on every write because the activity log may be written
                    // before tracing has created it.
                    Directory.CreateDirectory(Log.LogDir);
                    // FilePath is read at write time, so the file's day follows the write, not the
                    // record's Time.
                    File.AppendAllText(FilePath, line + Environment.NewLine);
                }
            }
            catch (Exception e)
            {
                // Any write failure, such as a locked file, is traced here so it does not reach
                // the caller.
                Log.TraceException(e, "Reporting");
            }
        }

        public static ActivityCategory ConvertToCategory(ScriptEvent scriptEvent)
        {
            switch (scriptEvent)
            {
                // Scan, acquire, import and rescan events count as Input.
                case ScriptEvent.onScanStart:
                case ScriptEvent.OnStartingScan:
                case ScriptEvent.OnCapture:
                case ScriptEvent.OnEndingScan:
                case ScriptEvent.EventScanEnd:
                case ScriptEvent.ACQUIRE_START:
                case ScriptEvent.ACQUIRE_END:
                case ScriptEvent.PreImportFlow:
                case ScriptEvent.PostImportFlow:
                case ScriptEvent.PreRescanFlow:
                case ScriptEvent.PostRescanFlow:
                case ScriptEvent.RescanFinished:
                    return ActivityCategory.Input;
                case ScriptEvent.Processing:
                case ScriptEvent.ProcessingFinished:
                    return ActivityCategory.ImageProcessing;
                case ScriptEvent.OnExport:
                case ScriptEvent.OnExportEnd:
                    return ActivityCategory.Export;
                // Application-level and job or stack events count as Manage.
                case ScriptEvent.Ready:
                case ScriptEvent.ApplicationQuit:
                case ScriptEvent.NewJob:
                case ScriptEvent.NewStack:
                    return ActivityCategory.Manage;
                // Every other event falls into Composition, including the batch, document and page
                // start and end events.
                default:
                    return ActivityCategory.Composition;
            }
        }

        /// <summary>The activity an event stands for, null when it has none.</summary>
        public static ActivityId? ConvertToActivity(ScriptEvent scriptEvent)
        {
            // The dependent and independent variants of a start or end event map to the same
            // activity. For example, DEPENDENT_PAGE_END and PAGE_END both give ClosePage.
            switch (scriptEvent)
            {
                case ScriptEvent.onScanStart:
                case ScriptEvent.OnStartingScan:
                case ScriptEvent.ACQUIRE_START:
                    return IPSxCore.ActivityId.StartScanning;
                case ScriptEvent.OnEndingScan:
                case ScriptEvent.EventScanEnd:
                case ScriptEvent.ACQUIRE_END:
                    return IPSxCore.ActivityId.FinishScanning;
                case ScriptEvent.Processing:
                    return IPSxCore.ActivityId.StartProcessing;
                case ScriptEvent.ProcessingFinished:
                    return IPSxCore.ActivityId.FinishProcessing;
                // BatchCreated counts as opening a batch.
                case ScriptEvent.BatchCreated:
                case ScriptEvent.BATCH_START:
                case ScriptEvent.DEPENDENT_BATCH_START:
                case ScriptEvent.INDEPENDENT_BATCH_START:
                    return IPSxCore.ActivityId.OpenBatch;
                case ScriptEvent.BATCH_END:
                case ScriptEvent.DEPENDENT_BATCH_END:
                case ScriptEvent.INDEPENDENT_BATCH_END:
                    return IPSxCore.ActivityId.CloseBatch;
                case ScriptEvent.DOCUMENT_START:
                case ScriptEvent.DEPENDENT_DOCUMENT_START:
                case ScriptEvent.INDEPENDENT_DOCUMENT_START:
                    return IPSxCore.ActivityId.OpenDocument;
                case ScriptEvent.DOCUMENT_END:
                case ScriptEvent.DEPENDENT_DOCUMENT_END:
                case ScriptEvent.INDEPENDENT_DOCUMENT_END:
                    return IPSxCore.ActivityId.CloseDocument;
                case ScriptEvent.PAGE_START:
                case ScriptEvent.DEPENDENT_PAGE_START:
                case ScriptEvent.INDEPENDENT_PAGE_START:
                    return IPSxCore.ActivityId.OpenPage;
                case ScriptEvent.PAGE_END:
                case ScriptEvent.DEPENDENT_PAGE_END:
                case ScriptEvent.INDEPENDENT_PAGE_END:
                    return IPSxCore.ActivityId.ClosePage;
                // Both the deleting notifications and the pre-removal events stand for deletion.
                // Pages have only PreRemovePage.
                case ScriptEvent.BatchDeleting:
                case ScriptEvent.PreRemoveBatch:
                    return IPSxCore.ActivityId.DeleteBatch;
                case ScriptEvent.DocumentDeleting:
                case ScriptEvent.PreRemoveDocument:
                    return IPSxCore.ActivityId.DeleteDocument;
                case ScriptEvent.PreRemovePage:
                    return IPSxCore.ActivityId.DeletePage;
                // Only the start of an export maps to an activity. OnExportEnd and other events
                // without a case return null.
                case ScriptEvent.OnExport:
                    return IPSxCore.ActivityId.ExportBatch;
                default:
                    return null;
            }
        }
    }
}
