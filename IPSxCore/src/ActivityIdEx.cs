/*
 * Turns an ActivityId into the label written for it in the log files. The values fall into three
 * groups: counted activities get a fixed plural phrase such as "Pages created", a listed set of
 * other activities fall back to the enum member's own name, and any value in neither group raises
 * an exception. The single method is an extension on string, so callers write it on a string
 * receiver and pass the activity as the argument.
 */
using System;

namespace IPSxCore
{
    /// <summary>
    /// Extension methods for activity identifiers.
    /// </summary>
    public static class ActivityIdEx
    {
        /// <summary>
        /// Returns a normalized activity name to include in the log files.
        /// </summary>
        /// <param name="activityId">Activity identifier that uniquely identifies the action.</param>
        /// <returns>Normalized name as a plural if a target noun is multiple.</returns>
        public static string ToString(this string a, ActivityId activityId)
        {
            // The switch sorts every value into one of three outcomes, so a member later added to
            // ActivityId must also be added to a case here, or logging that activity will throw at
            // runtime.
            switch (activityId)
            {
                // These members have no special wording. They break out of the switch and reach
                // the final return, which logs the enum name unchanged, so Deskew is written as
                // "Deskew" and InputScan32 as "InputScan32".
                case ActivityId.Unknown:
                case ActivityId.InputScan:
                case ActivityId.ScanSummary:
                case ActivityId.Cache:
                case ActivityId.SelectBatch:
                case ActivityId.SelectDocument:
                case ActivityId.SelectPage:
                case ActivityId.ValidateBatch:
                case ActivityId.ValidateDocument:
                case ActivityId.ValidatePage:
                case ActivityId.ScanAddNode:
                case ActivityId.ScanRemoveNode:
                case ActivityId.ScanReplaceNode:
                case ActivityId.ScanMoveNode:
                case ActivityId.Fill:
                case ActivityId.ExportSummary:
                case ActivityId.InputScan32:
                case ActivityId.InputScanIsis32:
                case ActivityId.InputFile:
                case ActivityId.InputStorage:
                case ActivityId.NullPlugin:
                case ActivityId.ApplyRotation:
                case ActivityId.AutoRotate:
                case ActivityId.Binarize:
                case ActivityId.BlackBorderRemoval:
                case ActivityId.ColorDrop:
                case ActivityId.ContrastBrightness:
                case ActivityId.Crop:
                case ActivityId.Deskew:
                case ActivityId.Despeckle:
                case ActivityId.DetectColor:
                case ActivityId.DitherRemoval:
                case ActivityId.DownScale:
                case ActivityId.DummyOperation:
                case ActivityId.Greyscale:
                case ActivityId.LineRemoval:
                case ActivityId.Negative:
                case ActivityId.ImageProcessing:
                case ActivityId.Perspective:
                case ActivityId.PunchHoleRemoval:
                case ActivityId.Rotate:
                case ActivityId.Stamp:
                case ActivityId.StampBarcode:
                case ActivityId.StampImage:
                case ActivityId.DequeueNodeProcessedFactory:
                case ActivityId.EnqueueNodeToProcessFactory:
                case ActivityId.ConnectorMail:
                case ActivityId.ConnectorBOF:
                case ActivityId.ConnectorCopyFile:
                case ActivityId.ConnectorDeleteFile:
                case ActivityId.ConnectorDrareNo:
                case ActivityId.Analyze:
                case ActivityId.ExtractBlank:
                case ActivityId.ExtractColor:
                case ActivityId.ExtractData:
                case ActivityId.ExtractFingerprint:
                case ActivityId.Attach:
                case ActivityId.Delete:
                case ActivityId.Undelete:
                case ActivityId.Flag:
                case ActivityId.ReorderPages:
                case ActivityId.Separation:
                case ActivityId.SwapFrontRear:
                case ActivityId.Update:
                case ActivityId.HeaderOrFooter:
                case ActivityId.HeaderAndFooters:
                case ActivityId.EvaluateFields:
                case ActivityId.LateSetVariables:
                case ActivityId.SetCounter:
                case ActivityId.SetVariable:
                case ActivityId.OutputPdf:
                case ActivityId.OutputRtf:
                case ActivityId.OutputWord:
                case ActivityId.OutputXps:
                case ActivityId.OutputIndexingXml:
                case ActivityId.AdvancedOutputImageFile:
                case ActivityId.OutputImageFile:
                case ActivityId.OutputPrinter:
                case ActivityId.DataSourceExcel:
                case ActivityId.DataSourceFolders:
                case ActivityId.DataSourceList:
                case ActivityId.DataSourceOdbc:
                case ActivityId.DataSourceDrareNo:
                case ActivityId.Undo:
                case ActivityId.Redo:
                    break;
                // From here on each case returns a fixed phrase describing a count of events,
                // plural noun first and then the verb. For example, NewPage gives "Pages created"
                // and ExportImage gives "Images exported".
                case ActivityId.StartScanning:
                    return "Scans started";
                case ActivityId.FinishScanning:
                    return "Scans finished";
                case ActivityId.StartProcessing:
                    return "Processing started";
                case ActivityId.FinishProcessing:
                    return "Processing finished";
                case ActivityId.SourceFile:
                    return "Files imported";
                case ActivityId.NewBatch:
                    return "Batches created";
                case ActivityId.NewDocument:
                    return "Documents created";
                case ActivityId.NewPage:
                    return "Pages created";
                case ActivityId.OpenBatch:
                    return "Batches opened";
                case ActivityId.OpenDocument:
                    return "Documents opened";
                case ActivityId.OpenPage:
                    return "Pages opened";
                case ActivityId.UpdateBatch:
                    return "Batches updated";
                case ActivityId.UpdateDocument:
                    return "Documents updated";
                case ActivityId.UpdatePage:
                    return "Pages updated";
                case ActivityId.DeleteBatch:
                    return "Batches deleted";
                case ActivityId.DeleteDocument:
                    return "Documents deleted";
                case ActivityId.DeletePage:
                    return "Pages deleted";
                case ActivityId.CloseBatch:
                    return "Batches closed";
                case ActivityId.CloseDocument:
                    return "Documents closed";
                case ActivityId.ClosePage:
                    return "Pages closed";
                case ActivityId.CloseImage:
                    return "Images closed";
                // The node editing activities are prefixed with "Manually" to set them apart from
                // the Scan node activities in the first group, which log their bare enum names
                // such as "ScanAddNode".
                case ActivityId.AddNode:
                    return "Manually added nodes";
                case ActivityId.RemoveNode:
                    return "Manually removed nodes";
                case ActivityId.ReplaceNode:
                    return "Manually replaced nodes";
                case ActivityId.MoveNode:
                    return "Manually moved nodes";
                case ActivityId.ExportBatch:
                    return "Batches exported";
                case ActivityId.ExportDocument:
                    return "Documents exported";
                case ActivityId.ExportPage:
                    return "Pages exported";
                case ActivityId.ExportImage:
                    return "Images exported";
                // Any value not listed, including an integer cast to ActivityId that matches no
                // member, throws ArgumentOutOfRangeException carrying the parameter name and the
                // offending value instead of producing a label.
                default:
                    throw new ArgumentOutOfRangeException(nameof(activityId), activityId, null);
            }

            // Reached only from the first group of cases; enum ToString yields the member name, so
            // the logged text matches the identifier exactly.
            return activityId.ToString();
        }
    }
}
