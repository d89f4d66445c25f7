using System;
using System.Collections;
using System.Runtime.Serialization;
using IPSxCore;

namespace SydaDor
{
    /// <summary>
    /// State of a managed batch's content in the repository; written as the last extension of the
    /// batch's ".cs" signal file (e.g. "guid.cs.Complete") and parsed back ignoring case.
    /// </summary>
    [DataContract(Name = "ContentState")]
    public enum ContentState
    {
        [EnumMember] Complete,
        [EnumMember] Empty,
        [EnumMember] Failed,
        [EnumMember] Requested,
        [EnumMember] Absent,
        [EnumMember] New,
        [EnumMember] Modified,
        [EnumMember] Outdated,
        [EnumMember] Deleted,
        [EnumMember] DeleteRequested,
        [EnumMember] MarkForDeletion,
        [EnumMember] TO_DELETE,
        [EnumMember] DownloadRequested,
        [EnumMember] DownloadRequestedFailed,
    }

    /// <summary>How an activity is run: by a user or by the service.</summary>
    [DataContract(Name = "ExecutionMode")]
    public enum ExecutionMode
    {
        [EnumMember] Auto,
        [EnumMember] Manual,
    }

    /// <summary>The batch states the dashboard and the service count per project.</summary>
    public enum BatchStatus
    {
        OnHold,
        OnError,
        Processed,
        Error,
        Warning,
        // The service counts a finished batch as Done, the dashboard shows it as Processed.
        Done = Processed,
    }


    /// <summary>A filter a list view offers: its name, the values to choose and the test.</summary>
    public interface IDataFilter
    {
        string DisplayName { get; }
        IEnumerable FilterValues { get; }
        bool ApplyFilter(object item, string filterValue);
    }

    /// <summary>A collection that offers data filters.</summary>
    public interface IFilterable
    {
        System.Collections.Generic.IEnumerable<IDataFilter> DataFilters { get; }
    }

    /// <summary>Names the style type a class is shown with.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomAttribute : Attribute
    {
        public CustomAttribute(System.Type type)
        {
            Type = type;
        }

        public System.Type Type { get; private set; }
    }

    /// <summary>Styles of project items.</summary>
    public static class ProjectStyles
    {
        public class ProjectStyle
        {
        }
    }

    /// <summary>Thrown when a project file was written by a newer version than this one reads.</summary>
    public class InvalidProjectVersionException : Exception
    {
        public InvalidProjectVersionException(string message) : base(message)
        {
        }
    }
}
