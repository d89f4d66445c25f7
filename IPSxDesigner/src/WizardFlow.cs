namespace IPSxDesigner
{
    /// <summary>
    /// What a wizard run does; onFinish commits the result by it.
    /// </summary>
    public enum WizardFlow
    {
        addCondition,
        addImage,
        addImageToPage,
        addImageToBatch,
        addImageToDocument,
        addPageType,
        addPageTypeCondition,
        addBatchType,
        addBatchTypeCondition,
        addBatchNaming,
        addBatchNamingOnCreate,
        addBatchSeparationBasedOnZone,
        addDocumentType,
        addDocumentTypeCondition,
        addDocumentNaming,
        addDocumentNamingOnCreate,
        addDocumentSeparationBasedOnZone,
        addOutputType,
        addOutputTypeCondition,
        addOutputTypeDestination,
        addOutputTypeNaming,
        addSettingsCondition,
        addInputType,
        addDataSourceType,
        addDataSourceList,
        addDataSourceOdbc,
        addDataSourceExcel,
        addDataSourceFolders,
        addDataSourceDrareNo,
        editDataSourceDrareNo,
        DrareNoSource,
        autoLearning,
        blobFiltering,
        createProject,
        selectOnce,
        zoneOperation,
    }
}
