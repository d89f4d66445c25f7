namespace DrareNo.FTP {

    /// <summary>
    /// Names of the connection attributes, as they stand in the configuration XML and as the
    /// host and DlgConnection pass them to SetParameter.
    /// </summary>
    internal static class Metadata {
        internal static class Config {
            internal static class Connection {
                internal static class Attribute {
                    internal const string Protocol = "protocol";
                    internal const string Server = "server";
                    internal const string Port = "port";
                    internal const string HostKeyFingerprint = "hostkeyfingerprint";
                    internal const string Username = "username";
                    internal const string AuthMode = "authmode";
                    internal const string AuthenticationMode = "authenticationmode";
                    internal const string Password = "password";
                    internal const string KeyPath = "keypath";
                    internal const string CertPath = "certpath";
                    internal const string DisableStrictHostKeyVerification = "disablestricthostkeyverification";
                }
            }
        }
    }
}
