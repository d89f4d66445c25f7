/*
 * Adds to the partial Project class a fixed table of typed, named variables from
 * IPSxCore.Expression, plus a small Inic hook. Each entry has a dotted name, a group label and a
 * third string key. Its class (StringVariable, IntegerVariable or BooleanVariable) sets the type
 * of its value. Entries sit group by group in this order: Blob, Zone, Fields, Page, Document,
 * Batch, Image, Mail, Input, Output, Internal and System. The table is a private static array, so
 * it is built once, when Project is first used, and every Project instance shares the same array.
 */
using IPSxCore;
using IPSxCore.Expression;
using DraneTia;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Xml.Serialization;

namespace SydaDor
{
	public partial class Project : IPSxCore.HierarchicalData, IPSxCore.IContext, INotifyPropertyChanged
	{
        /// <summary>
        /// Inic does nothing but call UpdateDataSources with true, so a caller gets exactly what
        /// that method does with that argument.
        /// </summary>
        void Inic()
		{
            UpdateDataSources(true);
		}

        /// <summary>
        /// Group labels mostly match the first segment of the name, but the Fields group also holds
        /// the bare Field entry and the Document.Fields and Batch.Fields names. Third keys can be
        /// shared. Image.IsBitonal and Image.IsBlackAndWhite both use VariableImageIsBitonal, and
        /// Image.IsColor and Image.IsTrueColor both use VariableImageIsTrueColor. All four
        /// Input.Barcode entries use VariableInputBarcode, and every Blob and Zone entry uses
        /// VariableField. Only Fields.Header, Fields.Values and the six Internal entries pass
        /// readOnly:true. Barcode indexes are literal text, so only [1] to [4] exist, and
        /// System.Now and System.Today are strings, not dates.
        /// </summary>
        private static IPSxCore.Expression.Variable[] _variables = new IPSxCore.Expression.Variable[]
        {
            // Blob context
            new StringVariable(@"Blob", @"Blob", "VariableField"),
            new StringVariable(@"Blob.Type", @"Blob", "VariableField"),
            new IntegerVariable(@"Blob.Top", @"Blob", "VariableField"),
            new IntegerVariable(@"Blob.Left", @"Blob", "VariableField"),
            new IntegerVariable(@"Blob.Right", @"Blob", "VariableField"),
            new IntegerVariable(@"Blob.Bottom", @"Blob", "VariableField"),
            new IntegerVariable(@"Blob.Width", @"Blob", "VariableField"),
            new IntegerVariable(@"Blob.Height", @"Blob", "VariableField"),
            new IntegerVariable(@"Blob.Index", @"Blob", "VariableField"),
            new IntegerVariable(@"Blob.Count", @"Blob", "VariableField"),
            new IntegerVariable(@"Blob.Status", @"Blob", "VariableField"),
            new IntegerVariable(@"Blob.Confidence", @"Blob", "VariableField"),
            new StringVariable(@"Blob.Background", @"Blob", "VariableField"),
            new StringVariable(@"Blob.Foreground", @"Blob", "VariableField"),
            new StringVariable(@"Blob.Font", @"Blob", "VariableField"),
            new IntegerVariable(@"Blob.Font.Size", @"Blob", "VariableField"),
            new BooleanVariable(@"Blob.Bold", @"Blob", "VariableField"),
            new BooleanVariable(@"Blob.Italic", @"Blob", "VariableField"),
            new BooleanVariable(@"Blob.Subscript", @"Blob", "VariableField"),
            new BooleanVariable(@"Blob.Superscript", @"Blob", "VariableField"),
            new BooleanVariable(@"Blob.Underlined", @"Blob", "VariableField"),
            new StringVariable(@"Blob.TextDirection", @"Blob", "VariableField"),
             // Zone Context
            new IntegerVariable(@"Zone.Top", @"Zone", "VariableField"),
            new IntegerVariable(@"Zone.Left", @"Zone", "VariableField"),
            new IntegerVariable(@"Zone.Right", @"Zone", "VariableField"),
            new IntegerVariable(@"Zone.Bottom", @"Zone", "VariableField"),
            new IntegerVariable(@"Zone.Height", @"Zone", "VariableField"),
            new IntegerVariable(@"Zone.Width", @"Zone", "VariableField"),
            new IntegerVariable(@"Zone.Confidence", @"Zone", "VariableField"),
            // Fields context
            new StringVariable(@"Field", @"Fields", "VariableField"),
            new StringVariable(@"Fields.Header", @"Fields", "VariableFieldsHeader", readOnly:true),
            new StringVariable(@"Fields.Values", @"Fields", "VariableFieldsValues", readOnly:true),
            new StringVariable(@"Document.Fields.Header", @"Fields", "VariableFieldsHeader"),
            new StringVariable(@"Document.Fields.Values", @"Fields", "VariableFieldsValues"),
            new StringVariable(@"Batch.Fields.Header", @"Fields", "VariableFieldsHeader"),
            new StringVariable(@"Batch.Fields.Values", @"Fields", "VariableFieldsValues"),
            // Page Context
            new StringVariable(@"Page.Type", @"Page", "VariablePageType"),
            new IntegerVariable(@"Page.Index", @"Page", "VariablePageIndex"),
            new IntegerVariable(@"Page.Count", @"Page", "VariablePageCount"),
            new IntegerVariable(@"Page.Count.Attached", @"Page", "VariablePageCountAttached"),
            new IntegerVariable(@"Page.Count.Exported", @"Page", "VariablePageCountExported"),
            new BooleanVariable(@"Page.IsAttached", @"Page", "VariablePageIsAttached"),
            // Document Context
            new StringVariable(@"Document.Name", @"Document", "VariableDocumentName"),
            new StringVariable(@"Document.Type", @"Document", "VariableDocumentType"),
            new IntegerVariable(@"Document.Index", @"Document", "VariableDocumentIndex"),
            new IntegerVariable(@"Document.Count", @"Document", "VariableDocumentCount"),
            // Batch Context
            new StringVariable(@"Batch.Name", @"Batch", "VariableBatchName"),
            new StringVariable(@"Batch.Type", @"Batch", "VariableBatchType"),
            new IntegerVariable(@"Batch.Index", @"Batch", "VariableBatchIndex"),
            new IntegerVariable(@"Batch.Count", @"Batch", "VariableBatchCount"),
            // Image Context
            new IntegerVariable(@"Image.Index", @"Image", "VariableImageIndex"),
            new IntegerVariable(@"Image.Count", @"Image", "VariableImageCount"),
            new IntegerVariable(@"Image.Size", @"Image", "VariableImageSize"),
            new IntegerVariable(@"Image.Bpp", @"Image", "VariableImageBpp"),
            new IntegerVariable(@"Image.Resolution", @"Image", "VariableImageResolution"),
            new IntegerVariable(@"Image.Width", @"Image", "VariableImageWidth"),
            new IntegerVariable(@"Image.Height", @"Image", "VariableImageHeight"),
            new BooleanVariable(@"Image.Rear", @"Image", "VariableImageRear"),
            new BooleanVariable(@"Image.Front", @"Image", "VariableImageFront"),
            new BooleanVariable(@"Image.IsBitonal", @"Image", "VariableImageIsBitonal"),
            new BooleanVariable(@"Image.IsBlackAndWhite", @"Image", "VariableImageIsBitonal"),
            new BooleanVariable(@"Image.IsColor", @"Image", "VariableImageIsTrueColor"),
            new BooleanVariable(@"Image.IsTrueColor", @"Image", "VariableImageIsTrueColor"),
            new BooleanVariable(@"Image.IsGrayscale", @"Image", "VariableImageIsGrayscale"),
            new BooleanVariable(@"Image.IsOriginal", @"Image", "VariableImageIsOriginal"),
            new BooleanVariable(@"Image.IsPortrait", @"Image", "VariableImageIsPortrait"),
            new BooleanVariable(@"Image.IsLandscape", @"Image", "VariableImageIsLandscape"),
            new BooleanVariable(@"Image.IsBest", @"Image", "VariableImageIsBest"),
            new BooleanVariable(@"Image.IsChecked", @"Image", "VariableImageIsChecked"),
            new BooleanVariable(@"Image.IsVisible", @"Image", "VariableImageIsVisible"),
            new StringVariable(@"Image.Endorser", @"Image", "ImPrinterEndorser"),
            // Mail context
            new StringVariable(@"Mail.Name", @"Mail", "VariableMailName"),
            new StringVariable(@"Mail.Path", @"Mail", "VariableMailPath"),
            new StringVariable(@"Mail.Date", @"Mail", "VariableMailDate"),
            new StringVariable(@"Mail.From", @"Mail", "VariableMailFrom"),
            new StringVariable(@"Mail.From.DisplayNames", @"Mail", "VariableMailFromNames"),
            new StringVariable(@"Mail.To", @"Mail", "VariableMailTo"),
            new StringVariable(@"Mail.To.DisplayNames", @"Mail", "VariableMailToNames"),
            new StringVariable(@"Mail.Cc", @"Mail", "VariableMailCC"),
            new StringVariable(@"Mail.Cc.DisplayNames", @"Mail", "VariableMailCCNames"),
            new StringVariable(@"Mail.ReplyTo", @"Mail", "VariableMailReplyTo"),
            new StringVariable(@"Mail.ReplyTo.DisplayNames", @"Mail", "VariableMailReplyToNames"),
            new StringVariable(@"Mail.Subject", @"Mail", "VariableMailSubject"),
            new StringVariable(@"Mail.Received", @"Mail", "VariableMailReceived"),
            new IntegerVariable(@"Mail.PageIndex", @"Mail", "VariableMailPageIndex"),
            // Input context
            new StringVariable(@"Input.Path", @"Input", "VariableInputPath"),
            new StringVariable(@"Input.Folder", @"Input", "VariableInputFolder"),
            new StringVariable(@"Input.FileName", @"Input", "VariableInputFileName"),
            new StringVariable(@"Input.Extension", @"Input", "VariableInputExtension"),
            new IntegerVariable(@"Input.PageIndex", @"Input", "VariableInputPageIndex"),
            new StringVariable(@"Input.Barcode[1]", @"Input", "VariableInputBarcode"),
            new StringVariable(@"Input.Barcode[2]", @"Input", "VariableInputBarcode"),
            new StringVariable(@"Input.Barcode[3]", @"Input", "VariableInputBarcode"),
            new StringVariable(@"Input.Barcode[4]", @"Input", "VariableInputBarcode"),
            new BooleanVariable(@"Input.IsDuplex", @"Input", "VariableInputIsDuplex"),
            // Output context
            new StringVariable(@"Output.Type", @"Output", "VariableOutputType"),
            new StringVariable(@"Output.Name", @"Output", "VariableOutputName"),
            // Variables for internal use only
            new IntegerVariable(@"DocumentCountPreview", @"Internal", "VariableInternalUseOnly", readOnly:true),
            new StringVariable(@"DocumentTypePreview", @"Internal", "VariableInternalUseOnly", readOnly:true),
            new IntegerVariable(@"BatchCountPreview", @"Internal", "VariableInternalUseOnly", readOnly:true),
            new StringVariable(@"BatchTypePreview", @"Internal", "VariableInternalUseOnly", readOnly:true),
            new StringVariable(@"PageTypePreview", @"Internal", "VariableInternalUseOnly", readOnly:true),
            new BooleanVariable(@"Buffering", @"Internal", "VariableInternalUseOnly", readOnly:true),
            // System variables
            new StringVariable(@"System.Now", @"System", "VariableSystemNow"),
            new StringVariable(@"System.Today", @"System", "VariableSystemToday"),
            new StringVariable(@"System.FileName", @"System", "VariableSystemFileName"),
            new StringVariable(@"System.UserName", @"System", "VariableSystemUserName"),
            new StringVariable(@"System.UserLanguage", @"System", "VariableSystemUserLanguage"),
            new StringVariable(@"System.MachineName", @"System", "VariableSystemMachineName"),
            new StringVariable(@"System.WindowsUserName", @"System", "VariableSystemWindowsUserName"),
            new StringVariable(@"System.ProjectName", @"System", "VariableSystemProjectName"),
            new StringVariable(@"System.ProjectDirectory", @"System", "VariableSystemProjectDirectory"),
            new StringVariable(@"System.InputDirectory", @"System", "VariableSystemInputDirectory"),
            new StringVariable(@"System.OutputDirectory", @"System", "VariableSystemOutputDirectory"),
            new StringVariable(@"System.ScanningDirectory", @"System", "VariableSystemScanningDirectory"),
            new StringVariable(@"System.DefaultExportDirectory", @"System", "VariableSystemDefaultExportDirectory"),
            new StringVariable(@"System.DefaultImportDirectory", @"System", "VariableSystemDefaultImportDirectory"),
            new StringVariable(@"System.MyDesktop", @"System", "VariableSystemMyDesktop"),
            new StringVariable(@"System.MyPictures", @"System", "VariableSystemMyPictures"),
            new StringVariable(@"System.MyDocuments", @"System", "VariableSystemMyDocuments"),
            new StringVariable(@"System.Desktop", @"System", "VariableSystemDesktop"),
            new StringVariable(@"System.Pictures", @"System", "VariableSystemPictures"),
            new StringVariable(@"System.Documents", @"System", "VariableSystemDocuments"),
            new StringVariable(@"System.NewLine", @"System", "VariableSystemNewLine"),
        };
    }
}
