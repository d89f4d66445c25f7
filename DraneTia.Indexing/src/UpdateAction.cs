namespace DraneTia
{
    /// <summary>
    /// What an Update step does with the current batch or document.
    /// </summary>
    public enum UpdateAction
    {
        BatchNaming,
        BatchSeparation,
        BatchIdentification,
        DocumentNaming,
        DocumentSeparation,
        DocumentIdentification
    }
}
