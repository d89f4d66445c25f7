namespace GartaTro.Resources {
    using System;
    
    
    internal partial class ResTexts {
        
        internal static string VariableFieldsHeader {
            get {
                return ResourceManager.GetString("VariableFieldsHeader", resourceCulture);
            }
        }
        
        internal static string VariableFieldsValues {
            get {
                return ResourceManager.GetString("VariableFieldsValues", resourceCulture);
            }
        }
        
        internal static string VariableImageBpp {
            get {
                return ResourceManager.GetString("VariableImageBpp", resourceCulture);
            }
        }
        
        internal static string VariableImageCount {
            get {
                return ResourceManager.GetString("VariableImageCount", resourceCulture);
            }
        }
        
        internal static string VariableImageFingerPrint {
            get {
                return ResourceManager.GetString("VariableImageFingerPrint", resourceCulture);
            }
        }
        
        internal static string VariableImageFront {
            get {
                return ResourceManager.GetString("VariableImageFront", resourceCulture);
            }
        }
        
        internal static string VariableImageHeight {
            get {
                return ResourceManager.GetString("VariableImageHeight", resourceCulture);
            }
        }
        
        internal static string VariableImageIndex {
            get {
                return ResourceManager.GetString("VariableImageIndex", resourceCulture);
            }
        }
        
        internal static string VariableImageIsBest {
            get {
                return ResourceManager.GetString("VariableImageIsBest", resourceCulture);
            }
        }
        
        internal static string VariableImageIsBitonal {
            get {
                return ResourceManager.GetString("VariableImageIsBitonal", resourceCulture);
            }
        }
        
        internal static string VariableImageIsBlank {
            get {
                return ResourceManager.GetString("VariableImageIsBlank", resourceCulture);
            }
        }
        
        internal static string VariableImageIsGrayscale {
            get {
                return ResourceManager.GetString("VariableImageIsGrayscale", resourceCulture);
            }
        }
        
        internal static string VariableImageIsLandscape {
            get {
                return ResourceManager.GetString("VariableImageIsLandscape", resourceCulture);
            }
        }
        
        internal static string VariableImageIsOriginal {
            get {
                return ResourceManager.GetString("VariableImageIsOriginal", resourceCulture);
            }
        }
        
        internal static string VariableImageIsPortrait {
            get {
                return ResourceManager.GetString("VariableImageIsPortrait", resourceCulture);
            }
        }
        
        internal static string VariableImageIsTrueColor {
            get {
                return ResourceManager.GetString("VariableImageIsTrueColor", resourceCulture);
            }
        }
        
        internal static string VariableImageRear {
            get {
                return ResourceManager.GetString("VariableImageRear", resourceCulture);
            }
        }
        
        internal static string VariableImageResolution {
            get {
                return ResourceManager.GetString("VariableImageResolution", resourceCulture);
            }
        }
        
        internal static string VariableImageSize {
            get {
                return ResourceManager.GetString("VariableImageSize", resourceCulture);
            }
        }
        
        internal static string VariableImageTitleDetected {
            get {
                return ResourceManager.GetString("VariableImageTitleDetected", resourceCulture);
            }
        }
        
        internal static string VariableImageWidth {
            get {
                return ResourceManager.GetString("VariableImageWidth", resourceCulture);
            }
        }
        
        internal static string VariableInputBarcode {
            get {
                return ResourceManager.GetString("VariableInputBarcode", resourceCulture);
            }
        }
        
        internal static string VariableInputPageIndex {
            get {
                return ResourceManager.GetString("VariableInputPageIndex", resourceCulture);
            }
        }
        
        internal static string VariableInputPath {
            get {
                return ResourceManager.GetString("VariableInputPath", resourceCulture);
            }
        }
        
        internal static string VariableInternalUseOnly {
            get {
                return ResourceManager.GetString("VariableInternalUseOnly", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceBankAccount {
            get {
                return ResourceManager.GetString("VariableInvoiceBankAccount", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceBankBarCode {
            get {
                return ResourceManager.GetString("VariableInvoiceBankBarCode", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceCategory {
            get {
                return ResourceManager.GetString("VariableInvoiceCategory", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceCharges {
            get {
                return ResourceManager.GetString("VariableInvoiceCharges", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceCountry {
            get {
                return ResourceManager.GetString("VariableInvoiceCountry", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceCurrency {
            get {
                return ResourceManager.GetString("VariableInvoiceCurrency", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceCustomField1 {
            get {
                return ResourceManager.GetString("VariableInvoiceCustomField1", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceCustomField2 {
            get {
                return ResourceManager.GetString("VariableInvoiceCustomField2", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceCustomField3 {
            get {
                return ResourceManager.GetString("VariableInvoiceCustomField3", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceCustomField4 {
            get {
                return ResourceManager.GetString("VariableInvoiceCustomField4", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceCustomField5 {
            get {
                return ResourceManager.GetString("VariableInvoiceCustomField5", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceCustomField6 {
            get {
                return ResourceManager.GetString("VariableInvoiceCustomField6", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceDate {
            get {
                return ResourceManager.GetString("VariableInvoiceDate", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceDiscount {
            get {
                return ResourceManager.GetString("VariableInvoiceDiscount", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceDueDate {
            get {
                return ResourceManager.GetString("VariableInvoiceDueDate", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceExtraCharges1 {
            get {
                return ResourceManager.GetString("VariableInvoiceExtraCharges1", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceExtraCharges2 {
            get {
                return ResourceManager.GetString("VariableInvoiceExtraCharges2", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceExtraCharges3 {
            get {
                return ResourceManager.GetString("VariableInvoiceExtraCharges3", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceIBAN {
            get {
                return ResourceManager.GetString("VariableInvoiceIBAN", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceISRCode {
            get {
                return ResourceManager.GetString("VariableInvoiceISRCode", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceKIDNumber {
            get {
                return ResourceManager.GetString("VariableInvoiceKIDNumber", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsArticleNumber {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsArticleNumber", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsCostCenter {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsCostCenter", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsDescription {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsDescription", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsDiscount {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsDiscount", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsDiscountRate {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsDiscountRate", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsExtraCharges {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsExtraCharges", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsGLAccount {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsGLAccount", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsNumber {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsNumber", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsOrderItem {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsOrderItem", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsOrderNumber {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsOrderNumber", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsPricingUnit {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsPricingUnit", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsQuantity {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsQuantity", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsQuantityUnit {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsQuantityUnit", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsTotalPrice {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsTotalPrice", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceLineItemsUnitPrice {
            get {
                return ResourceManager.GetString("VariableInvoiceLineItemsUnitPrice", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceNetAmount {
            get {
                return ResourceManager.GetString("VariableInvoiceNetAmount", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceNetAmount2 {
            get {
                return ResourceManager.GetString("VariableInvoiceNetAmount2", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceNetAmount3 {
            get {
                return ResourceManager.GetString("VariableInvoiceNetAmount3", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceNetAmount4 {
            get {
                return ResourceManager.GetString("VariableInvoiceNetAmount4", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceNumber {
            get {
                return ResourceManager.GetString("VariableInvoiceNumber", resourceCulture);
            }
        }
        
        internal static string VariableInvoicePaymentCommunication {
            get {
                return ResourceManager.GetString("VariableInvoicePaymentCommunication", resourceCulture);
            }
        }
        
        internal static string VariableInvoicePurchaseOrder {
            get {
                return ResourceManager.GetString("VariableInvoicePurchaseOrder", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceSIREN {
            get {
                return ResourceManager.GetString("VariableInvoiceSIREN", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceSIRET {
            get {
                return ResourceManager.GetString("VariableInvoiceSIRET", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceSteuernummer {
            get {
                return ResourceManager.GetString("VariableInvoiceSteuernummer", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceSupplier {
            get {
                return ResourceManager.GetString("VariableInvoiceSupplier", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceTotalAmount {
            get {
                return ResourceManager.GetString("VariableInvoiceTotalAmount", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceValueOfGoods {
            get {
                return ResourceManager.GetString("VariableInvoiceValueOfGoods", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceVATAmount {
            get {
                return ResourceManager.GetString("VariableInvoiceVATAmount", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceVATAmount2 {
            get {
                return ResourceManager.GetString("VariableInvoiceVATAmount2", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceVATAmount3 {
            get {
                return ResourceManager.GetString("VariableInvoiceVATAmount3", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceVATAmount4 {
            get {
                return ResourceManager.GetString("VariableInvoiceVATAmount4", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceVATNumber {
            get {
                return ResourceManager.GetString("VariableInvoiceVATNumber", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceVATRate {
            get {
                return ResourceManager.GetString("VariableInvoiceVATRate", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceVATRate2 {
            get {
                return ResourceManager.GetString("VariableInvoiceVATRate2", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceVATRate3 {
            get {
                return ResourceManager.GetString("VariableInvoiceVATRate3", resourceCulture);
            }
        }
        
        internal static string VariableInvoiceVATRate4 {
            get {
                return ResourceManager.GetString("VariableInvoiceVATRate4", resourceCulture);
            }
        }
        
        internal static string VariableOutputName {
            get {
                return ResourceManager.GetString("VariableOutputName", resourceCulture);
            }
        }
        
        internal static string VariableOutputType {
            get {
                return ResourceManager.GetString("VariableOutputType", resourceCulture);
            }
        }
        
        internal static string VariablePageCount {
            get {
                return ResourceManager.GetString("VariablePageCount", resourceCulture);
            }
        }
        
        internal static string VariablePageIndex {
            get {
                return ResourceManager.GetString("VariablePageIndex", resourceCulture);
            }
        }
        
        internal static string VariablePageIsAttached {
            get {
                return ResourceManager.GetString("VariablePageIsAttached", resourceCulture);
            }
        }
        
        internal static string VariablePageIsBlank {
            get {
                return ResourceManager.GetString("VariablePageIsBlank", resourceCulture);
            }
        }
        
        internal static string VariablePageType {
            get {
                return ResourceManager.GetString("VariablePageType", resourceCulture);
            }
        }
        
        internal static string Variables {
            get {
                return ResourceManager.GetString("Variables", resourceCulture);
            }
        }
        
        internal static string VariableSystemDefaultExportDirectory {
            get {
                return ResourceManager.GetString("VariableSystemDefaultExportDirectory", resourceCulture);
            }
        }
        
        internal static string VariableSystemDefaultImportDirectory {
            get {
                return ResourceManager.GetString("VariableSystemDefaultImportDirectory", resourceCulture);
            }
        }
        
        internal static string VariableSystemDesktop {
            get {
                return ResourceManager.GetString("VariableSystemDesktop", resourceCulture);
            }
        }
        
        internal static string VariableSystemDocuments {
            get {
                return ResourceManager.GetString("VariableSystemDocuments", resourceCulture);
            }
        }
        
        internal static string VariableSystemFileName {
            get {
                return ResourceManager.GetString("VariableSystemFileName", resourceCulture);
            }
        }
        
        internal static string VariableSystemInputDirectory {
            get {
                return ResourceManager.GetString("VariableSystemInputDirectory", resourceCulture);
            }
        }
        
        internal static string VariableSystemMachineName {
            get {
                return ResourceManager.GetString("VariableSystemMachineName", resourceCulture);
            }
        }
        
        internal static string VariableSystemMyDesktop {
            get {
                return ResourceManager.GetString("VariableSystemMyDesktop", resourceCulture);
            }
        }
        
        internal static string VariableSystemMyDocuments {
            get {
                return ResourceManager.GetString("VariableSystemMyDocuments", resourceCulture);
            }
        }
        
        internal static string VariableSystemMyPictures {
            get {
                return ResourceManager.GetString("VariableSystemMyPictures", resourceCulture);
            }
        }
        
        internal static string VariableSystemNow {
            get {
                return ResourceManager.GetString("VariableSystemNow", resourceCulture);
            }
        }
        
        internal static string VariableSystemOutputDirectory {
            get {
                return ResourceManager.GetString("VariableSystemOutputDirectory", resourceCulture);
            }
        }
        
        internal static string VariableSystemPictures {
            get {
                return ResourceManager.GetString("VariableSystemPictures", resourceCulture);
            }
        }
        
        internal static string VariableSystemProjectDirectory {
            get {
                return ResourceManager.GetString("VariableSystemProjectDirectory", resourceCulture);
            }
        }
        
        internal static string VariableSystemProjectName {
            get {
                return ResourceManager.GetString("VariableSystemProjectName", resourceCulture);
            }
        }
        
        internal static string VariableSystemScanningDirectory {
            get {
                return ResourceManager.GetString("VariableSystemScanningDirectory", resourceCulture);
            }
        }
        
        internal static string VariableSystemToday {
            get {
                return ResourceManager.GetString("VariableSystemToday", resourceCulture);
            }
        }
        
        internal static string VariableSystemUserLanguage {
            get {
                return ResourceManager.GetString("VariableSystemUserLanguage", resourceCulture);
            }
        }
        
        internal static string VariableSystemUserName {
            get {
                return ResourceManager.GetString("VariableSystemUserName", resourceCulture);
            }
        }
        
        internal static string VariableSystemWindowsUserName {
            get {
                return ResourceManager.GetString("VariableSystemWindowsUserName", resourceCulture);
            }
        }
        
        internal static string VatExclusions {
            get {
                return ResourceManager.GetString("VatExclusions", resourceCulture);
            }
        }
        
        internal static string VATNumber {
            get {
                return ResourceManager.GetString("VATNumber", resourceCulture);
            }
        }
        
        internal static string VATWriteFileError {
            get {
                return ResourceManager.GetString("VATWriteFileError", resourceCulture);
            }
        }
        
        internal static string Vault {
            get {
                return ResourceManager.GetString("Vault", resourceCulture);
            }
        }
        
        internal static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        internal static string VersionCollectionNullError {
            get {
                return ResourceManager.GetString("VersionCollectionNullError", resourceCulture);
            }
        }
        
        internal static string VersionCollectionTypeError {
            get {
                return ResourceManager.GetString("VersionCollectionTypeError", resourceCulture);
            }
        }
        
        internal static string Versions {
            get {
                return ResourceManager.GetString("Versions", resourceCulture);
            }
        }
        
        internal static string VersionTypeError {
            get {
                return ResourceManager.GetString("VersionTypeError", resourceCulture);
            }
        }
        
        internal static string Vertical {
            get {
                return ResourceManager.GetString("Vertical", resourceCulture);
            }
        }
        
        internal static string Vertically {
            get {
                return ResourceManager.GetString("Vertically", resourceCulture);
            }
        }
        
        internal static string VerticalThenHorizontal {
            get {
                return ResourceManager.GetString("VerticalThenHorizontal", resourceCulture);
            }
        }
        
        internal static string VeryHighQuality {
            get {
                return ResourceManager.GetString("VeryHighQuality", resourceCulture);
            }
        }
        
        internal static string VerySmallSize {
            get {
                return ResourceManager.GetString("VerySmallSize", resourceCulture);
            }
        }
        
        internal static string View {
            get {
                return ResourceManager.GetString("View", resourceCulture);
            }
        }
        
        internal static string ViewImage {
            get {
                return ResourceManager.GetString("ViewImage", resourceCulture);
            }
        }
        
        internal static string ViewImageTip {
            get {
                return ResourceManager.GetString("ViewImageTip", resourceCulture);
            }
        }
        
        internal static string ViewMenu {
            get {
                return ResourceManager.GetString("ViewMenu", resourceCulture);
            }
        }
        
        internal static string VIEWSIMPLE {
            get {
                return ResourceManager.GetString("VIEWSIMPLE", resourceCulture);
            }
        }
        
        internal static string Visible {
            get {
                return ResourceManager.GetString("Visible", resourceCulture);
            }
        }
        
        internal static string VolumeLicenseStatus2 {
            get {
                return ResourceManager.GetString("VolumeLicenseStatus2", resourceCulture);
            }
        }
        
        internal static string Voting {
            get {
                return ResourceManager.GetString("Voting", resourceCulture);
            }
        }
        
        internal static string WantToCreateNewFolder {
            get {
                return ResourceManager.GetString("WantToCreateNewFolder", resourceCulture);
            }
        }
        
        internal static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        internal static string WarningLevel {
            get {
                return ResourceManager.GetString("WarningLevel", resourceCulture);
            }
        }
        
        internal static string Warnings {
            get {
                return ResourceManager.GetString("Warnings", resourceCulture);
            }
        }
        
        internal static string WatchedFolders {
            get {
                return ResourceManager.GetString("WatchedFolders", resourceCulture);
            }
        }
        
        internal static string Weeks {
            get {
                return ResourceManager.GetString("Weeks", resourceCulture);
            }
        }
        
        internal static string WeeksAgo {
            get {
                return ResourceManager.GetString("WeeksAgo", resourceCulture);
            }
        }
        
        internal static string WelcomeTextTexts {
            get {
                return ResourceManager.GetString("WelcomeTextTexts", resourceCulture);
            }
        }
        
        internal static string WhatsNew {
            get {
                return ResourceManager.GetString("WhatsNew", resourceCulture);
            }
        }
        
        internal static string When {
            get {
                return ResourceManager.GetString("When", resourceCulture);
            }
        }
        
        internal static string WholeFolder {
            get {
                return ResourceManager.GetString("WholeFolder", resourceCulture);
            }
        }
        
        internal static string WholePage {
            get {
                return ResourceManager.GetString("WholePage", resourceCulture);
            }
        }
        
        internal static string Width {
            get {
                return ResourceManager.GetString("Width", resourceCulture);
            }
        }
        
        internal static string WidthSimple {
            get {
                return ResourceManager.GetString("WidthSimple", resourceCulture);
            }
        }
        
        internal static string Wildcard {
            get {
                return ResourceManager.GetString("Wildcard", resourceCulture);
            }
        }
        
        internal static string Wildcards {
            get {
                return ResourceManager.GetString("Wildcards", resourceCulture);
            }
        }
        
        internal static string Wizard {
            get {
                return ResourceManager.GetString("Wizard", resourceCulture);
            }
        }
        
        internal static string WizardAddBatchNaming {
            get {
                return ResourceManager.GetString("WizardAddBatchNaming", resourceCulture);
            }
        }
        
        internal static string WizardAddBatchNamingTitle {
            get {
                return ResourceManager.GetString("WizardAddBatchNamingTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddBatchType {
            get {
                return ResourceManager.GetString("WizardAddBatchType", resourceCulture);
            }
        }
        
        internal static string WizardAddBatchTypeCondition {
            get {
                return ResourceManager.GetString("WizardAddBatchTypeCondition", resourceCulture);
            }
        }
        
        internal static string WizardAddBatchTypeConditionTitle {
            get {
                return ResourceManager.GetString("WizardAddBatchTypeConditionTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddBatchTypeTitle {
            get {
                return ResourceManager.GetString("WizardAddBatchTypeTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddCondition {
            get {
                return ResourceManager.GetString("WizardAddCondition", resourceCulture);
            }
        }
        
        internal static string WizardAddConditionTitle {
            get {
                return ResourceManager.GetString("WizardAddConditionTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddDataSourceOdbcTitle {
            get {
                return ResourceManager.GetString("WizardAddDataSourceOdbcTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddDataSourceType {
            get {
                return ResourceManager.GetString("WizardAddDataSourceType", resourceCulture);
            }
        }
        
        internal static string WizardAddDataSourceTypeMFiles {
            get {
                return ResourceManager.GetString("WizardAddDataSourceTypeMFiles", resourceCulture);
            }
        }
        
        internal static string WizardAddDataSourceTypeMFilesTitle {
            get {
                return ResourceManager.GetString("WizardAddDataSourceTypeMFilesTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddDataSourceTypeTitle {
            get {
                return ResourceManager.GetString("WizardAddDataSourceTypeTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddDocumentNaming {
            get {
                return ResourceManager.GetString("WizardAddDocumentNaming", resourceCulture);
            }
        }
        
        internal static string WizardAddDocumentNamingTitle {
            get {
                return ResourceManager.GetString("WizardAddDocumentNamingTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddDocumentType {
            get {
                return ResourceManager.GetString("WizardAddDocumentType", resourceCulture);
            }
        }
        
        internal static string WizardAddDocumentTypeCondition {
            get {
                return ResourceManager.GetString("WizardAddDocumentTypeCondition", resourceCulture);
            }
        }
        
        internal static string WizardAddDocumentTypeConditionTitle {
            get {
                return ResourceManager.GetString("WizardAddDocumentTypeConditionTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddDocumentTypeTitle {
            get {
                return ResourceManager.GetString("WizardAddDocumentTypeTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddImage {
            get {
                return ResourceManager.GetString("WizardAddImage", resourceCulture);
            }
        }
        
        internal static string WizardAddImageOperation {
            get {
                return ResourceManager.GetString("WizardAddImageOperation", resourceCulture);
            }
        }
        
        internal static string WizardAddImageOperationTitle {
            get {
                return ResourceManager.GetString("WizardAddImageOperationTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddImageTitle {
            get {
                return ResourceManager.GetString("WizardAddImageTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddInputType {
            get {
                return ResourceManager.GetString("WizardAddInputType", resourceCulture);
            }
        }
        
        internal static string WizardAddInputTypeTitle {
            get {
                return ResourceManager.GetString("WizardAddInputTypeTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddOperation {
            get {
                return ResourceManager.GetString("WizardAddOperation", resourceCulture);
            }
        }
        
        internal static string WizardAddOperationTarget {
            get {
                return ResourceManager.GetString("WizardAddOperationTarget", resourceCulture);
            }
        }
        
        internal static string WizardAddOperationTargetTitle {
            get {
                return ResourceManager.GetString("WizardAddOperationTargetTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddOperationTitle {
            get {
                return ResourceManager.GetString("WizardAddOperationTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddOutputNaming {
            get {
                return ResourceManager.GetString("WizardAddOutputNaming", resourceCulture);
            }
        }
        
        internal static string WizardAddOutputNamingTitle {
            get {
                return ResourceManager.GetString("WizardAddOutputNamingTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddOutputType {
            get {
                return ResourceManager.GetString("WizardAddOutputType", resourceCulture);
            }
        }
        
        internal static string WizardAddOutputTypeCondition {
            get {
                return ResourceManager.GetString("WizardAddOutputTypeCondition", resourceCulture);
            }
        }
        
        internal static string WizardAddOutputTypeConditionTitle {
            get {
                return ResourceManager.GetString("WizardAddOutputTypeConditionTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddOutputTypeDestination {
            get {
                return ResourceManager.GetString("WizardAddOutputTypeDestination", resourceCulture);
            }
        }
        
        internal static string WizardAddOutputTypeDestinationTitle {
            get {
                return ResourceManager.GetString("WizardAddOutputTypeDestinationTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddOutputTypeTitle {
            get {
                return ResourceManager.GetString("WizardAddOutputTypeTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddPageType {
            get {
                return ResourceManager.GetString("WizardAddPageType", resourceCulture);
            }
        }
        
        internal static string WizardAddPageTypeCondition {
            get {
                return ResourceManager.GetString("WizardAddPageTypeCondition", resourceCulture);
            }
        }
        
        internal static string WizardAddPageTypeConditionTitle {
            get {
                return ResourceManager.GetString("WizardAddPageTypeConditionTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddPageTypeTitle {
            get {
                return ResourceManager.GetString("WizardAddPageTypeTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddSeparationBasedOnExtractData {
            get {
                return ResourceManager.GetString("WizardAddSeparationBasedOnExtractData", resourceCulture);
            }
        }
        
        internal static string WizardAddSeparationBasedOnExtractDataTitle {
            get {
                return ResourceManager.GetString("WizardAddSeparationBasedOnExtractDataTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddSeparationBasedOnPageType {
            get {
                return ResourceManager.GetString("WizardAddSeparationBasedOnPageType", resourceCulture);
            }
        }
        
        internal static string WizardAddSeparationBasedOnPageTypeTitle {
            get {
                return ResourceManager.GetString("WizardAddSeparationBasedOnPageTypeTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddSettingsCondition {
            get {
                return ResourceManager.GetString("WizardAddSettingsCondition", resourceCulture);
            }
        }
        
        internal static string WizardAddSettingsConditionTitle {
            get {
                return ResourceManager.GetString("WizardAddSettingsConditionTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddZone {
            get {
                return ResourceManager.GetString("WizardAddZone", resourceCulture);
            }
        }
        
        internal static string WizardAddZoneProperties {
            get {
                return ResourceManager.GetString("WizardAddZoneProperties", resourceCulture);
            }
        }
        
        internal static string WizardAddZonePropertiesTitle {
            get {
                return ResourceManager.GetString("WizardAddZonePropertiesTitle", resourceCulture);
            }
        }
        
        internal static string WizardAddZoneTitle {
            get {
                return ResourceManager.GetString("WizardAddZoneTitle", resourceCulture);
            }
        }
        
        internal static string WizardAutoDetectionBarcode {
            get {
                return ResourceManager.GetString("WizardAutoDetectionBarcode", resourceCulture);
            }
        }
        
        internal static string WizardAutoDetectionBarcodeTitle {
            get {
                return ResourceManager.GetString("WizardAutoDetectionBarcodeTitle", resourceCulture);
            }
        }
        
        internal static string WizardAutoDetectionBlankPage {
            get {
                return ResourceManager.GetString("WizardAutoDetectionBlankPage", resourceCulture);
            }
        }
        
        internal static string WizardAutoDetectionBlankPageTitle {
            get {
                return ResourceManager.GetString("WizardAutoDetectionBlankPageTitle", resourceCulture);
            }
        }
        
        internal static string WizardAutoDetectionPatchCode {
            get {
                return ResourceManager.GetString("WizardAutoDetectionPatchCode", resourceCulture);
            }
        }
        
        internal static string WizardAutoDetectionPatchCodeTitle {
            get {
                return ResourceManager.GetString("WizardAutoDetectionPatchCodeTitle", resourceCulture);
            }
        }
        
        internal static string WizardAutoLearningAutoRotate {
            get {
                return ResourceManager.GetString("WizardAutoLearningAutoRotate", resourceCulture);
            }
        }
        
        internal static string WizardAutoLearningAutoRotateTitle {
            get {
                return ResourceManager.GetString("WizardAutoLearningAutoRotateTitle", resourceCulture);
            }
        }
        
        internal static string WizardAutoLearningBarcode {
            get {
                return ResourceManager.GetString("WizardAutoLearningBarcode", resourceCulture);
            }
        }
        
        internal static string WizardAutoLearningBarcodeTitle {
            get {
                return ResourceManager.GetString("WizardAutoLearningBarcodeTitle", resourceCulture);
            }
        }
        
        internal static string WizardAutoLearningBinarize {
            get {
                return ResourceManager.GetString("WizardAutoLearningBinarize", resourceCulture);
            }
        }
    }
}
