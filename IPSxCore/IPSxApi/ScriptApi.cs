namespace IPSx.Api
{
    /// <summary>
    /// Implemented by a script class (or a host window) that wants the application's events.
    /// Returning false asks the sender to stop what the event announces.
    /// </summary>
    public interface IEventListener
    {
        bool OnEvent(string name, object parameter);
    }

    /// <summary>The points of a run at which scripts are told.</summary>
    public enum ScriptEvent
    {
        Ready,
        ApplicationQuit,
        NewJob,
        NewStack,
        onScanStart,
        OnStartingScan,
        OnCapture,
        OnEndingScan,
        EventScanEnd,
        ACQUIRE_START,
        ACQUIRE_END,
        BATCH_START,
        BATCH_END,
        DOCUMENT_START,
        DOCUMENT_END,
        PAGE_START,
        PAGE_END,
        DEPENDENT_BATCH_START,
        DEPENDENT_BATCH_END,
        DEPENDENT_DOCUMENT_START,
        DEPENDENT_DOCUMENT_END,
        DEPENDENT_PAGE_START,
        DEPENDENT_PAGE_END,
        INDEPENDENT_BATCH_START,
        INDEPENDENT_BATCH_END,
        INDEPENDENT_DOCUMENT_START,
        INDEPENDENT_DOCUMENT_END,
        INDEPENDENT_PAGE_START,
        INDEPENDENT_PAGE_END,
        BatchCreated,
        BatchDeleting,
        FolderCreated,
        FolderDeleting,
        DocumentDeleting,
        PreRemoveBatch,
        PreRemoveDocument,
        PreRemovePage,
        PreImportFlow,
        PostImportFlow,
        PreRescanFlow,
        PostRescanFlow,
        RescanFinished,
        Processing,
        ProcessingFinished,
        OnExport,
        OnExportEnd,
    }

    public enum IPSxNodeType
    {
        Batch = 0,
        Folder,
        Document,
        Page,
    }

    /// <summary>A field handed to the scripts: its label and value, which a script may change.</summary>
    public class IPSxField
    {
        public IPSxField(string label, object value)
        {
            Label = label;
            Value = value;
        }

        public string Label { get; set; }
        public object Value { get; set; }
    }

    /// <summary>A batch, folder, document or page as the scripts see it: identity, name, kind and fields.</summary>
    public class IPSxNode
    {
        public IPSxNode(IPSxNodeType type, System.Guid id, string name, string kind)
        {
            Type = type;
            Id = id;
            Name = name;
            Kind = kind;
        }

        public IPSxNodeType Type { get; }
        public System.Guid Id { get; }
        public string Name { get; set; }
        public string Kind { get; set; }
        public System.Collections.Generic.List<IPSxField> Fields { get; } = new System.Collections.Generic.List<IPSxField>();
    }

    /// <summary>An event sent to the scripts, with the batch, document or page it concerns.</summary>
    public class ScriptEventArg
    {
        public ScriptEvent eventType;
        public object node;
    }
}
