/*
 * Declares what a connection to the server offers: three log-in calls that differ only in what
 * proves the user (a password, a shared password or a ticket), session information, closing, and
 * one generic send method for each REST verb.
 */
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// A connection to the TorroVan server: the log-in calls and the REST verbs the route classes
    /// send their messages through.
    /// </summary>
    public interface Connection
    {
        void LoginWithFullCredentials(string database, string username, string password, string onBehalfOf, string language);
        void LoginFromTrustee(string database, string username, string sharedPassword, string onBehalfOf, string language);
        void LoginFromTicket(string database, string username, string ticket, string onBelhalfOf, string language);
        SessionInformation GetSessionInformation();
        void Close();

        /// <summary>
        /// Path arguments come as parallel arrays, so the name at index i matches the message at
        /// index i; only SendGet also takes query arguments, while the other methods take a body, a
        /// file or nothing.
        /// </summary>
        T SendGet<T>(string path, string[] pathArgsNames, IMessage[] pathArgsValues, string[] queryArgsNames, IMessage[] queryArgsValues);
        T SendPost<T>(string path, string[] pathArgsNames, IMessage[] pathArgsValues, IMessage body);
        T SendPut<T>(string path, string[] pathArgsNames, IMessage[] pathArgsValues, IMessage body);
        T SendPutFile<T>(string path, string[] pathArgsNames, IMessage[] pathArgsValues, BinaryData file);
        T SendPostMultipart<T>(string path, string[] pathArgsNames, IMessage[] pathArgsValues, IMessage body);
        T SendDelete<T>(string path, string[] pathArgsNames, IMessage[] pathArgsValues);
    }
}
