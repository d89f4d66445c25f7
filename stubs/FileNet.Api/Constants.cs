// Stand-in for the FileNet P8 Content Engine .NET client (FileNet.Api): the constant types the
// FileNet connector passes (refresh, check-in, filing and data-type codes).
namespace FileNet.Api.Constants
{
    public enum RefreshMode { REFRESH, NO_REFRESH }

    public enum AutoClassify { AUTO_CLASSIFY, DO_NOT_AUTO_CLASSIFY }

    public enum CheckinType { MAJOR_VERSION, MINOR_VERSION }

    public enum AutoUniqueName { AUTO_UNIQUE, NOT_AUTO_UNIQUE }

    public enum DefineSecurityParentage { DEFINE_SECURITY_PARENTAGE, DO_NOT_DEFINE_SECURITY_PARENTAGE }

    public enum Cardinality { SINGLE, LIST, ENUM }

    public enum CompoundDocumentState { STANDARD_DOCUMENT, COMPOUND_DOCUMENT }

    public enum ReservationType { OBJECT_STORE_DEFAULT, COLLABORATIVE, EXCLUSIVE }

    public enum TypeID { BINARY, BOOLEAN, DATE, DOUBLE, GUID, LONG, OBJECT, STRING }
}

namespace FileNet.Api.Exception
{
    /// <summary>Stand-in: the error every failing call of the client library throws.</summary>
    public class EngineRuntimeException : System.Exception
    {
        public EngineRuntimeException(string message) : base(message) { }

        public EngineRuntimeException(string message, System.Exception inner) : base(message, inner) { }
    }
}

namespace FileNet.Api.Util
{
    using System;
    using Microsoft.Web.Services3.Security.Tokens;

    /// <summary>Stand-in: an object id (a GUID written in braces).</summary>
    public class Id
    {
        private readonly Guid _guid;

        public Id(Guid guid) { _guid = guid; }

        public Id(string id)
        {
            Guid g;
            if (!Guid.TryParse(id, out g))
                throw new global::FileNet.Api.Exception.EngineRuntimeException($"Invalid id '{id}'");
            _guid = g;
        }

        public static bool IsId(string id)
        {
            Guid g;
            return id != null && Guid.TryParse(id, out g);
        }

        public override string ToString() => _guid.ToString("B").ToUpperInvariant();

        public override bool Equals(object obj) => obj is Id o && o._guid == _guid;

        public override int GetHashCode() => _guid.GetHashCode();
    }

    /// <summary>Stand-in: holds the process-wide security token that connections log in with.</summary>
    public static class UserContext
    {
        internal static UsernameToken Token;

        public static void SetProcessSecurityToken(UsernameToken token)
        {
            Token = token;
        }
    }
}
