// Stand-in for Web Services Enhancements 3.0 (Microsoft.Web.Services3): the WS-Security username
// token and its password option, as the FileNet connector builds them before connecting.
namespace Microsoft.Web.Services3.Security.Tokens
{
    public enum PasswordOption
    {
        SendNone,
        SendHashed,
        SendPlainText
    }

    public class UsernameToken
    {
        public UsernameToken(string username, string password, PasswordOption passwordOption)
        {
            Username = username ?? "";
            Password = password ?? "";
            PasswordOption = passwordOption;
        }

        public string Username { get; }

        public string Password { get; }

        public PasswordOption PasswordOption { get; }
    }
}
