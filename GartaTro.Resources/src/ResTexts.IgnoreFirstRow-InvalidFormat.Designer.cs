namespace GartaTro.Resources {
    using System;
    
    
    internal partial class ResTexts {

		internal static string IgnoreFirstRow {
            get {
                return ResourceManager.GetString("IgnoreFirstRow", resourceCulture);
            }
        }
        
        internal static string IgnoreHiddenFiles {
            get {
                return ResourceManager.GetString("IgnoreHiddenFiles", resourceCulture);
            }
        }
		
        internal static string IgnoreTextTables {
            get {
                return ResourceManager.GetString("IgnoreTextTables", resourceCulture);
            }
        }
        
        internal static string IllegalCharacters_ {
            get {
                return ResourceManager.GetString("IllegalCharacters ", resourceCulture);
            }
        }
        
        internal static string Image {
            get {
                return ResourceManager.GetString("Image", resourceCulture);
            }
        }
        
        internal static string Image0 {
            get {
                return ResourceManager.GetString("Image0", resourceCulture);
            }
        }
        
        internal static string ImageAntiAlias {
            get {
                return ResourceManager.GetString("ImageAntiAlias", resourceCulture);
            }
        }
        
        internal static string ImageBMP {
            get {
                return ResourceManager.GetString("ImageBMP", resourceCulture);
            }
        }
        
        internal static string ImageCache {
            get {
                return ResourceManager.GetString("ImageCache", resourceCulture);
            }
        }
        
        internal static string ImageDefinitionTypeError {
            get {
                return ResourceManager.GetString("ImageDefinitionTypeError", resourceCulture);
            }
        }
        
        internal static string ImageEdition {
            get {
                return ResourceManager.GetString("ImageEdition", resourceCulture);
            }
        }
        
        internal static string ImageFiles {
            get {
                return ResourceManager.GetString("ImageFiles", resourceCulture);
            }
        }
        
        internal static string ImageFormatError {
            get {
                return ResourceManager.GetString("ImageFormatError", resourceCulture);
            }
        }
        
        internal static string ImageJPG {
            get {
                return ResourceManager.GetString("ImageJPG", resourceCulture);
            }
        }
        
        internal static string ImageMode {
            get {
                return ResourceManager.GetString("ImageMode", resourceCulture);
            }
        }
        
        internal static string ImageModeTip {
            get {
                return ResourceManager.GetString("ImageModeTip", resourceCulture);
            }
        }
        
        internal static string ImageNameError {
            get {
                return ResourceManager.GetString("ImageNameError", resourceCulture);
            }
        }
        
        internal static string ImageOnly {
            get {
                return ResourceManager.GetString("ImageOnly", resourceCulture);
            }
        }
        
        internal static string ImageOnlyPDFToEmail {
            get {
                return ResourceManager.GetString("ImageOnlyPDFToEmail", resourceCulture);
            }
        }
        
        internal static string ImageOnlyPDFToEmailDescription {
            get {
                return ResourceManager.GetString("ImageOnlyPDFToEmailDescription", resourceCulture);
            }
        }
        
        internal static string ImageOperation {
            get {
                return ResourceManager.GetString("ImageOperation", resourceCulture);
            }
        }
        
        internal static string ImagePNG {
            get {
                return ResourceManager.GetString("ImagePNG", resourceCulture);
            }
        }
        
        internal static string ImageProcessing {
            get {
                return ResourceManager.GetString("ImageProcessing", resourceCulture);
            }
        }
        
        internal static string ImageProcessingTip {
            get {
                return ResourceManager.GetString("ImageProcessingTip", resourceCulture);
            }
        }
        
        internal static string Images {
            get {
                return ResourceManager.GetString("Images", resourceCulture);
            }
        }
        
        internal static string Images0 {
            get {
                return ResourceManager.GetString("Images0", resourceCulture);
            }
        }
        
        internal static string ImagesDot {
            get {
                return ResourceManager.GetString("ImagesDot", resourceCulture);
            }
        }
        
        internal static string ImageToolbar {
            get {
                return ResourceManager.GetString("ImageToolbar", resourceCulture);
            }
        }
        
        internal static string ImageType {
            get {
                return ResourceManager.GetString("ImageType", resourceCulture);
            }
        }
        
        internal static string ImageView {
            get {
                return ResourceManager.GetString("ImageView", resourceCulture);
            }
        }
        
        internal static string ImageViewTip {
            get {
                return ResourceManager.GetString("ImageViewTip", resourceCulture);
            }
        }

		internal static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        internal static string ImportCache {
            get {
                return ResourceManager.GetString("ImportCache", resourceCulture);
            }
        }
        
        internal static string ImportDesigner {
            get {
                return ResourceManager.GetString("ImportDesigner", resourceCulture);
            }
        }
        
        internal static string ImportDesignerTip {
            get {
                return ResourceManager.GetString("ImportDesignerTip", resourceCulture);
            }
        }
        
        internal static string Imported {
            get {
                return ResourceManager.GetString("Imported", resourceCulture);
            }
        }
        
        internal static string Importing {
            get {
                return ResourceManager.GetString("Importing", resourceCulture);
            }
        }
        
        internal static string ImportingBatchError {
            get {
                return ResourceManager.GetString("ImportingBatchError", resourceCulture);
            }
        }
        
        internal static string ImportingProjects {
            get {
                return ResourceManager.GetString("ImportingProjects", resourceCulture);
            }
        }
        
        internal static string ImportLogo {
            get {
                return ResourceManager.GetString("ImportLogo", resourceCulture);
            }
        }
        
        internal static string ImportProject {
            get {
                return ResourceManager.GetString("ImportProject", resourceCulture);
            }
        }
        
        internal static string ImportProjectTip {
            get {
                return ResourceManager.GetString("ImportProjectTip", resourceCulture);
            }
        }
        
        internal static string ImportShapesXaml {
            get {
                return ResourceManager.GetString("ImportShapesXaml", resourceCulture);
            }
        }
        
        internal static string ImportSimple {
            get {
                return ResourceManager.GetString("ImportSimple", resourceCulture);
            }
        }
        
        internal static string ImportSupplier {
            get {
                return ResourceManager.GetString("ImportSupplier", resourceCulture);
            }
        }
        
        internal static string ImportSupplierTip {
            get {
                return ResourceManager.GetString("ImportSupplierTip", resourceCulture);
            }
        }
        
        internal static string ImPrinterEndorser {
            get {
                return ResourceManager.GetString("ImPrinterEndorser", resourceCulture);
            }
        }
        
        internal static string ImPrinterEndorser2 {
            get {
                return ResourceManager.GetString("ImPrinterEndorser2", resourceCulture);
            }
        }
        
        internal static string In {
            get {
                return ResourceManager.GetString("In", resourceCulture);
            }
        }
        
        internal static string Inactive {
            get {
                return ResourceManager.GetString("Inactive", resourceCulture);
            }
        }
        
        internal static string InactiveUserError {
            get {
                return ResourceManager.GetString("InactiveUserError", resourceCulture);
            }
        }
        
        internal static string Inch {
            get {
                return ResourceManager.GetString("Inch", resourceCulture);
            }
        }
        
        internal static string Inches {
            get {
                return ResourceManager.GetString("Inches", resourceCulture);
            }
        }
        
        internal static string IncludeGraphics {
            get {
                return ResourceManager.GetString("IncludeGraphics", resourceCulture);
            }
        }
        
        internal static string IncreaseArea {
            get {
                return ResourceManager.GetString("IncreaseArea", resourceCulture);
            }
        }
        
        internal static string Index {
            get {
                return ResourceManager.GetString("Index", resourceCulture);
            }
        }
        
        internal static string IndexingCSV {
            get {
                return ResourceManager.GetString("IndexingCSV", resourceCulture);
            }
        }
        
        internal static string IndexingMenu {
            get {
                return ResourceManager.GetString("IndexingMenu", resourceCulture);
            }
        }
        
        internal static string IndexingMenuTip {
            get {
                return ResourceManager.GetString("IndexingMenuTip", resourceCulture);
            }
        }
        
        internal static string IndexingTypeCompareError {
            get {
                return ResourceManager.GetString("IndexingTypeCompareError", resourceCulture);
            }
        }
        
        internal static string IndexingTypeNameEmptyError {
            get {
                return ResourceManager.GetString("IndexingTypeNameEmptyError", resourceCulture);
            }
        }
        
        internal static string IndexingTypes {
            get {
                return ResourceManager.GetString("IndexingTypes", resourceCulture);
            }
        }
        
        internal static string IndexingXLSX {
            get {
                return ResourceManager.GetString("IndexingXLSX", resourceCulture);
            }
        }
        
        internal static string IndexingXML {
            get {
                return ResourceManager.GetString("IndexingXML", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceAccountItem {
            get {
                return ResourceManager.GetString("IndexInvoiceAccountItem", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceBankAccount {
            get {
                return ResourceManager.GetString("IndexInvoiceBankAccount", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceBankAccountDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceBankAccountDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceBankBarCode {
            get {
                return ResourceManager.GetString("IndexInvoiceBankBarCode", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceBankBarCodeDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceBankBarCodeDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCategory {
            get {
                return ResourceManager.GetString("IndexInvoiceCategory", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCategoryDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceCategoryDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCharges {
            get {
                return ResourceManager.GetString("IndexInvoiceCharges", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceChargesDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceChargesDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCompany {
            get {
                return ResourceManager.GetString("IndexInvoiceCompany", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCompanyCode {
            get {
                return ResourceManager.GetString("IndexInvoiceCompanyCode", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCompanyCodeDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceCompanyCodeDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCountryDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceCountryDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCurrency {
            get {
                return ResourceManager.GetString("IndexInvoiceCurrency", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCurrencyDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceCurrencyDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCustomField1 {
            get {
                return ResourceManager.GetString("IndexInvoiceCustomField1", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCustomField2 {
            get {
                return ResourceManager.GetString("IndexInvoiceCustomField2", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCustomField3 {
            get {
                return ResourceManager.GetString("IndexInvoiceCustomField3", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCustomField4 {
            get {
                return ResourceManager.GetString("IndexInvoiceCustomField4", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCustomField5 {
            get {
                return ResourceManager.GetString("IndexInvoiceCustomField5", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceCustomField6 {
            get {
                return ResourceManager.GetString("IndexInvoiceCustomField6", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceDate {
            get {
                return ResourceManager.GetString("IndexInvoiceDate", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceDateDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceDateDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceDiscount {
            get {
                return ResourceManager.GetString("IndexInvoiceDiscount", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceDiscountDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceDiscountDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceDueDate {
            get {
                return ResourceManager.GetString("IndexInvoiceDueDate", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceDueDateDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceDueDateDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceExtraCharges1 {
            get {
                return ResourceManager.GetString("IndexInvoiceExtraCharges1", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceExtraCharges1Descr {
            get {
                return ResourceManager.GetString("IndexInvoiceExtraCharges1Descr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceExtraCharges2 {
            get {
                return ResourceManager.GetString("IndexInvoiceExtraCharges2", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceExtraCharges2Descr {
            get {
                return ResourceManager.GetString("IndexInvoiceExtraCharges2Descr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceExtraCharges3 {
            get {
                return ResourceManager.GetString("IndexInvoiceExtraCharges3", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceExtraCharges3Descr {
            get {
                return ResourceManager.GetString("IndexInvoiceExtraCharges3Descr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceIBAN {
            get {
                return ResourceManager.GetString("IndexInvoiceIBAN", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceIBANDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceIBANDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceISRCode {
            get {
                return ResourceManager.GetString("IndexInvoiceISRCode", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceISRCodeDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceISRCodeDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceKIDNumber {
            get {
                return ResourceManager.GetString("IndexInvoiceKIDNumber", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceKIDNumberDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceKIDNumberDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItems {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItems", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsArticleNumber {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsArticleNumber", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsCostCenter {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsCostCenter", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsDescription {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsDescription", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsDiscount {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsDiscount", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsDiscountRate {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsDiscountRate", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsExtraCharges {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsExtraCharges", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsGLAccount {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsGLAccount", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsNumber {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsNumber", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsOrderItem {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsOrderItem", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsOrderNumber {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsOrderNumber", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsPricingUnit {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsPricingUnit", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsQuantity {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsQuantity", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsQuantityUnit {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsQuantityUnit", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsTotalPrice {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsTotalPrice", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceLineItemsUnitPrice {
            get {
                return ResourceManager.GetString("IndexInvoiceLineItemsUnitPrice", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceNetAmount {
            get {
                return ResourceManager.GetString("IndexInvoiceNetAmount", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceNetAmount2 {
            get {
                return ResourceManager.GetString("IndexInvoiceNetAmount2", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceNetAmount2Descr {
            get {
                return ResourceManager.GetString("IndexInvoiceNetAmount2Descr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceNetAmount3 {
            get {
                return ResourceManager.GetString("IndexInvoiceNetAmount3", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceNetAmount3Descr {
            get {
                return ResourceManager.GetString("IndexInvoiceNetAmount3Descr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceNetAmount4 {
            get {
                return ResourceManager.GetString("IndexInvoiceNetAmount4", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceNetAmount4Descr {
            get {
                return ResourceManager.GetString("IndexInvoiceNetAmount4Descr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceNetAmountDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceNetAmountDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceNumber {
            get {
                return ResourceManager.GetString("IndexInvoiceNumber", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceNumberDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceNumberDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoicePaymentCommunication {
            get {
                return ResourceManager.GetString("IndexInvoicePaymentCommunication", resourceCulture);
            }
        }
        
        internal static string IndexInvoicePaymentCommunicationDescr {
            get {
                return ResourceManager.GetString("IndexInvoicePaymentCommunicationDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoicePurchaseOrder {
            get {
                return ResourceManager.GetString("IndexInvoicePurchaseOrder", resourceCulture);
            }
        }
        
        internal static string IndexInvoicePurchaseOrderDescr {
            get {
                return ResourceManager.GetString("IndexInvoicePurchaseOrderDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceServiceDate {
            get {
                return ResourceManager.GetString("IndexInvoiceServiceDate", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceServiceDateDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceServiceDateDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceSIREN {
            get {
                return ResourceManager.GetString("IndexInvoiceSIREN", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceSIRENDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceSIRENDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceSIRET {
            get {
                return ResourceManager.GetString("IndexInvoiceSIRET", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceSIRETDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceSIRETDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceSpecificCountryCode {
            get {
                return ResourceManager.GetString("IndexInvoiceSpecificCountryCode", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceSpecificCountryCodeDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceSpecificCountryCodeDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceSteuernummer {
            get {
                return ResourceManager.GetString("IndexInvoiceSteuernummer", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceSteuernummerDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceSteuernummerDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceTotalAmount {
            get {
                return ResourceManager.GetString("IndexInvoiceTotalAmount", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceTotalAmountDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceTotalAmountDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceValueOfGoods {
            get {
                return ResourceManager.GetString("IndexInvoiceValueOfGoods", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceValueOfGoodsDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceValueOfGoodsDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATAmount {
            get {
                return ResourceManager.GetString("IndexInvoiceVATAmount", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATAmount2 {
            get {
                return ResourceManager.GetString("IndexInvoiceVATAmount2", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATAmount2Descr {
            get {
                return ResourceManager.GetString("IndexInvoiceVATAmount2Descr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATAmount3 {
            get {
                return ResourceManager.GetString("IndexInvoiceVATAmount3", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATAmount3Descr {
            get {
                return ResourceManager.GetString("IndexInvoiceVATAmount3Descr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATAmount4 {
            get {
                return ResourceManager.GetString("IndexInvoiceVATAmount4", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATAmount4Descr {
            get {
                return ResourceManager.GetString("IndexInvoiceVATAmount4Descr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATAmountDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceVATAmountDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATNumber {
            get {
                return ResourceManager.GetString("IndexInvoiceVATNumber", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATNumberDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceVATNumberDescr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATRate {
            get {
                return ResourceManager.GetString("IndexInvoiceVATRate", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATRate2 {
            get {
                return ResourceManager.GetString("IndexInvoiceVATRate2", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATRate2Descr {
            get {
                return ResourceManager.GetString("IndexInvoiceVATRate2Descr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATRate3 {
            get {
                return ResourceManager.GetString("IndexInvoiceVATRate3", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATRate3Descr {
            get {
                return ResourceManager.GetString("IndexInvoiceVATRate3Descr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATRate4 {
            get {
                return ResourceManager.GetString("IndexInvoiceVATRate4", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATRate4Descr {
            get {
                return ResourceManager.GetString("IndexInvoiceVATRate4Descr", resourceCulture);
            }
        }
        
        internal static string IndexInvoiceVATRateDescr {
            get {
                return ResourceManager.GetString("IndexInvoiceVATRateDescr", resourceCulture);
            }
        }
        
        internal static string IndexScreen {
            get {
                return ResourceManager.GetString("IndexScreen", resourceCulture);
            }
        }
        
        internal static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        
        internal static string InitializeIdrs {
            get {
                return ResourceManager.GetString("InitializeIdrs", resourceCulture);
            }
        }
        
        internal static string InitXercesError {
            get {
                return ResourceManager.GetString("InitXercesError", resourceCulture);
            }
        }
        
        internal static string Inputs {
            get {
                return ResourceManager.GetString("Inputs", resourceCulture);
            }
        }
        
        internal static string InputSettings {
            get {
                return ResourceManager.GetString("InputSettings", resourceCulture);
            }
        }
        
        internal static string InsertAfter {
            get {
                return ResourceManager.GetString("InsertAfter", resourceCulture);
            }
        }
        
        internal static string InsertBefore {
            get {
                return ResourceManager.GetString("InsertBefore", resourceCulture);
            }
        }
        
        internal static string InsertColumnBreaks {
            get {
                return ResourceManager.GetString("InsertColumnBreaks", resourceCulture);
            }
        }
        
        internal static string InsertDestination {
            get {
                return ResourceManager.GetString("InsertDestination", resourceCulture);
            }
        }
        
        internal static string InsertDestinationTip {
            get {
                return ResourceManager.GetString("InsertDestinationTip", resourceCulture);
            }
        }
        
        internal static string Inside {
            get {
                return ResourceManager.GetString("Inside", resourceCulture);
            }
        }
        
        internal static string Install {
            get {
                return ResourceManager.GetString("Install", resourceCulture);
            }
        }
        
        internal static string installBannerTexts {
            get {
                return ResourceManager.GetString("installBannerTexts", resourceCulture);
            }
        }
        
        internal static string installedTexts {
            get {
                return ResourceManager.GetString("installedTexts", resourceCulture);
            }
        }
        
        internal static string InstanceAlreadyCreated {
            get {
                return ResourceManager.GetString("InstanceAlreadyCreated", resourceCulture);
            }
        }
        
        internal static string InstanceNotCreated {
            get {
                return ResourceManager.GetString("InstanceNotCreated", resourceCulture);
            }
        }
        
        internal static string IntegerExpectedError {
            get {
                return ResourceManager.GetString("IntegerExpectedError", resourceCulture);
            }
        }
        
        internal static string IntegerExpressionError {
            get {
                return ResourceManager.GetString("IntegerExpressionError", resourceCulture);
            }
        }
        
        internal static string InterfaceNotFoundInModule {
            get {
                return ResourceManager.GetString("InterfaceNotFoundInModule", resourceCulture);
            }
        }
        
        internal static string InternalError {
            get {
                return ResourceManager.GetString("InternalError", resourceCulture);
            }
        }
        
        internal static string InternalError0 {
            get {
                return ResourceManager.GetString("InternalError0", resourceCulture);
            }
        }
        
        internal static string InternetDown {
            get {
                return ResourceManager.GetString("InternetDown", resourceCulture);
            }
        }
        
        internal static string interruptedInstallTexts {
            get {
                return ResourceManager.GetString("interruptedInstallTexts", resourceCulture);
            }
        }
        
        internal static string interruptedRemoveTexts {
            get {
                return ResourceManager.GetString("interruptedRemoveTexts", resourceCulture);
            }
        }
        
        internal static string interruptedTexts {
            get {
                return ResourceManager.GetString("interruptedTexts", resourceCulture);
            }
        }
        
        internal static string IntrevalInDays {
            get {
                return ResourceManager.GetString("IntrevalInDays", resourceCulture);
            }
        }
        
        internal static string Invalid {
            get {
                return ResourceManager.GetString("Invalid", resourceCulture);
            }
        }
        
        internal static string InvalidBooleanExpression {
            get {
                return ResourceManager.GetString("InvalidBooleanExpression", resourceCulture);
            }
        }
        
        internal static string InvalidBooleanParamError {
            get {
                return ResourceManager.GetString("InvalidBooleanParamError", resourceCulture);
            }
        }
        
        internal static string InvalidChar {
            get {
                return ResourceManager.GetString("InvalidChar", resourceCulture);
            }
        }
        
        internal static string InvalidCharactersInSupplier {
            get {
                return ResourceManager.GetString("InvalidCharactersInSupplier", resourceCulture);
            }
        }
        
        internal static string InvalidCharTip {
            get {
                return ResourceManager.GetString("InvalidCharTip", resourceCulture);
            }
        }
        
        internal static string InvalidCondition {
            get {
                return ResourceManager.GetString("InvalidCondition", resourceCulture);
            }
        }
        
        internal static string InvalidCredential {
            get {
                return ResourceManager.GetString("InvalidCredential", resourceCulture);
            }
        }
        
        internal static string InvalidCurrencyExpression {
            get {
                return ResourceManager.GetString("InvalidCurrencyExpression", resourceCulture);
            }
        }
        
        internal static string InvalidData {
            get {
                return ResourceManager.GetString("InvalidData", resourceCulture);
            }
        }
        
        internal static string InvalidDateExpression {
            get {
                return ResourceManager.GetString("InvalidDateExpression", resourceCulture);
            }
        }
        
        internal static string InvalidDestination {
            get {
                return ResourceManager.GetString("InvalidDestination", resourceCulture);
            }
        }
        
        internal static string InvalidDocuments {
            get {
                return ResourceManager.GetString("InvalidDocuments", resourceCulture);
            }
        }
        
        internal static string InvalidDoubleExpression {
            get {
                return ResourceManager.GetString("InvalidDoubleExpression", resourceCulture);
            }
        }
        
        internal static string InvalidDoubleParamError {
            get {
                return ResourceManager.GetString("InvalidDoubleParamError", resourceCulture);
            }
        }
        
        internal static string InvalidExpression0 {
            get {
                return ResourceManager.GetString("InvalidExpression0", resourceCulture);
            }
        }
        
        internal static string InvalidExpressionError {
            get {
                return ResourceManager.GetString("InvalidExpressionError", resourceCulture);
            }
        }
        
        internal static string InvalidFields {
            get {
                return ResourceManager.GetString("InvalidFields", resourceCulture);
            }
        }
        
        internal static string InvalidFile {
            get {
                return ResourceManager.GetString("InvalidFile", resourceCulture);
            }
        }
        
        internal static string InvalidFileFormat {
            get {
                return ResourceManager.GetString("InvalidFileFormat", resourceCulture);
            }
        }
        
        internal static string InvalidFilename {
            get {
                return ResourceManager.GetString("InvalidFilename", resourceCulture);
            }
        }
        
        internal static string InvalidFilename0 {
            get {
                return ResourceManager.GetString("InvalidFilename0", resourceCulture);
            }
        }
        
        internal static string InvalidFileNameCharError {
            get {
                return ResourceManager.GetString("InvalidFileNameCharError", resourceCulture);
            }
        }
        
        internal static string InvalidFormat {
            get {
                return ResourceManager.GetString("InvalidFormat", resourceCulture);
            }
        }
	}
}
