/*
 * Defines three protocol choices, numbered explicitly from zero to two.
 */
namespace DrareNo.FTP {
    
    internal enum ConnectionType {
        Ftp = 0,
        Ftps = 1,
        Sftp = 2,
    }
}
