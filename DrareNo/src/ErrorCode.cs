namespace DrareNo
{
    /// <summary>
    /// Error codes reported by the connectors and read by the host. The connectors were written
    /// against several spellings of the same code, so one value carries every name that is used
    /// for it.
    /// </summary>
    public enum ErrorCode
    {
        NoError = 0,
        NO_ERROR = NoError,
        None = NoError,
        Success = NoError,

        Error = 1,
        Internal = 2,
        InternalError = Internal,
        INTERNAL_ERROR = Internal,
        ERROR_INTERNAL = Internal,
        ICInternalError = Internal,
        SystemError = Internal,
        ErrCriticalError = Internal,
        Unexpected = 3,
        UnexpectedError = Unexpected,
        NotSupported = 4,
        NOTIMPLEMENTED = NotSupported,
        UnsupportedOperation = NotSupported,

        InvalidConnection = 10,
        NoConnection = 11,
        Unavailable = 12,
        UnavailableServer = Unavailable,
        UNAVAILABLE_SERVER = Unavailable,
        ErrBadServerName = Unavailable,
        ResourceUnavailable = Unavailable,
        ConnectionLost = 13,
        MFILES_CONNECTION_LOST = ConnectionLost,
        NetworkError = 14,
        InvalidUrl = 15,
        IO_INVALID_URL = InvalidUrl,
        InvalidAddress = InvalidUrl,

        InvalidCredentials = 20,
        InvalidCredencials = InvalidCredentials,
        INVALID_CREDENTIALS = InvalidCredentials,
        AuthenticationFailed = InvalidCredentials,
        NoAccess = 21,
        AccessDenied = NoAccess,
        InvalidAccessToken = 22,
        OAuthError = 23,
        ErrProxyAuthenticaton = 24,

        InvalidConfiguration = 30,
        INVALID_CONFIGURATION = InvalidConfiguration,
        WRONG_CONFIGURATION = InvalidConfiguration,
        ERROR_PLUGIN_INVALID_CONFIGURATION = InvalidConfiguration,
        InvalidParameter = 31,
        INVALID_PARAMETER = InvalidParameter,
        WRONG_PARAMETER = InvalidParameter,
        ErrInvalidParameter = InvalidParameter,
        BadParameter = InvalidParameter,
        InvalidParameterValue = InvalidParameter,
        InvalidDatabase = 32,
        ErrInvalidDatabase = InvalidDatabase,
        WRONG_DATABASE = InvalidDatabase,
        InvalidExpression = 33,
        BadExpression = InvalidExpression,
        EVALUATE_EXPR = InvalidExpression,
        InvalidQuery = 34,
        InvalidFormat = 35,
        INVALID_DATA = 36,
        CryptoError = 37,

        INVALID_OBJECT = 40,
        ERROR_INVALID_OBJECT_TYPE = INVALID_OBJECT,
        USER_UNKNOWN_OBJECT = INVALID_OBJECT,
        InvalidObjectName = 41,
        InvalidFilename = 42,
        FileNameInvalidCharacters = 43,
        FileNameTooLong = 44,
        ERROR_FILE_NOT_FOUND = 45,
        OBJECT_EXISTS = 46,
        ObjectAlreadyExists = OBJECT_EXISTS,
        DocumentAlreadyExists = OBJECT_EXISTS,
        ERROR_FILE_ALREADY_EXIST = OBJECT_EXISTS,
        CannotCreateUploadRequest = 47,
        ErrUploadingObject = 48,
        NoMoreSpace = 49,

        ExternalError = 50,
        ResourceError = 51,
        OverflowWarning = 52,
        ErrorCode12level3 = 53,
    }

    /// <summary>
    /// Severity of an <see cref="ErrorMessage"/>; the host raises only errors.
    /// </summary>
    public enum ErrorLevel
    {
        None = 0,
        Information = 1,
        Warning = 2,
        WARNING = Warning,
        Error = 3,
        ERROR_LEVEL_ERROR = Error,
    }

    /// <summary>
    /// Last error kept by a connector API: Text is the short title, Message the detail.
    /// </summary>
    public class ErrorMessage
    {
        public ErrorCode Code { get; set; }
        public ErrorLevel Level { get; set; }
        public string Text { get; set; }
        public string Message { get; set; }

        public ErrorMessage()
        {
            Code = ErrorCode.NoError;
            Level = ErrorLevel.None;
        }

        public ErrorMessage(ErrorCode code, ErrorLevel level, string text, string message)
        {
            Code = code;
            Level = level;
            Text = text;
            Message = message;
        }

        public override string ToString()
        {
            return $"{Text}: {Message} ({(int)Code})";
        }
    }

    /// <summary>
    /// Exception thrown by connectors with a code, a short title and a detailed message.
    /// </summary>
    public class ICException : System.Exception
    {
        public ErrorCode Code { get; }
        public string Title { get; }

        public ICException(ErrorCode code, string title, string message)
            : base(message)
        {
            Code = code;
            Title = title;
        }

        /// <summary>
        /// The message is the title.
        /// </summary>
        public ICException(ErrorCode code, string title)
            : this(code, title, title)
        {
        }

        /// <summary>
        /// Level first: the message is also the title.
        /// </summary>
        public ICException(ErrorLevel level, ErrorCode code, string message)
            : this(code, message, message)
        {
            Level = level;
        }

        public ErrorLevel Level { get; } = ErrorLevel.Error;

        /// <summary>
        /// The message is the inner exception's.
        /// </summary>
        public ICException(ErrorCode code, string title, System.Exception inner)
            : base(inner?.Message, inner)
        {
            Code = code;
            Title = title;
        }

        public ICException(ErrorCode code, string title, string message, System.Exception inner)
            : base(message, inner)
        {
            Code = code;
            Title = title;
        }
    }
}
