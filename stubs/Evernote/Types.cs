// Stand-in for the Evernote Cloud SDK for .NET (Evernote.EDAM.*): the data and error types the
// Evernote connector uses.
using System;
using System.Collections.Generic;

namespace Evernote.EDAM.Error
{
    public enum EDAMErrorCode
    {
        /// <summary>
        /// Only the first ten codes are declared here. The SDK's EDAMErrorCode goes on past
        /// DATA_CONFLICT (ENML_VALIDATION, SHARD_UNAVAILABLE, RATE_LIMIT_REACHED and more), so this
        /// stub never yields a code above 10.
        /// </summary>
        UNKNOWN = 1, BAD_DATA_FORMAT = 2, PERMISSION_DENIED = 3, INTERNAL_ERROR = 4, DATA_REQUIRED = 5,
        LIMIT_REACHED = 6, QUOTA_REACHED = 7, INVALID_AUTH = 8, AUTH_EXPIRED = 9, DATA_CONFLICT = 10
    }

    public class EDAMUserException : Exception
    {
        public EDAMUserException(EDAMErrorCode code, string parameter) : base($"{code}: {parameter}")
        {
            ErrorCode = code;
            Parameter = parameter;
        }

        public EDAMErrorCode ErrorCode { get; }
        public string Parameter { get; }
    }

    public class EDAMSystemException : Exception
    {
        public EDAMSystemException(EDAMErrorCode code, string message) : base(message)
        {
            ErrorCode = code;
        }

        public EDAMErrorCode ErrorCode { get; }
    }

    public class EDAMNotFoundException : Exception
    {
        public EDAMNotFoundException(string identifier, string key) : base($"{identifier} {key} not found")
        {
            Identifier = identifier;
            Key = key;
        }

        public string Identifier { get; }
        public string Key { get; }
    }
}

namespace Evernote.EDAM.Type
{
    public class Data
    {
        public byte[] BodyHash { get; set; }
        public int Size { get; set; }
        public byte[] Body { get; set; }
    }

    public class ResourceAttributes
    {
        public string FileName { get; set; }
    }

    public class Resource
    {
        public string Guid { get; set; }
        public string NoteGuid { get; set; }
        public Data Data { get; set; }
        public string Mime { get; set; }
        public ResourceAttributes Attributes { get; set; }
    }

    public class Note
    {
        public string Guid { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string NotebookGuid { get; set; }
        public bool Active { get; set; } = true;
        public List<Resource> Resources { get; set; }
    }

    public class Notebook
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public bool DefaultNotebook { get; set; }
    }

    public class User
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string ShardId { get; set; }
    }
}

namespace Evernote.EDAM.NoteStore
{
    using Evernote.EDAM.Type;

    public class NoteFilter
    {
        public string NotebookGuid { get; set; }
    }

    public class NoteList
    {
        public int StartIndex { get; set; }
        public int TotalNotes { get; set; }
        public List<Note> Notes { get; set; }
    }
}
