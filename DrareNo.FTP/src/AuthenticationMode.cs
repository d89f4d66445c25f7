namespace DrareNo.FTP {

    /// <summary>
    /// How an SFTP login proves the user: the codes are those of the "authmode" attribute.
    /// </summary>
    internal enum AuthenticationMode {
        Password = 0,
        Key = 1,
        Certificate = 2,
    }
}
