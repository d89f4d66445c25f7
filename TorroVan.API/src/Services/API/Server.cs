/*
 * Exposes server-level calls, each a single request under /server sent through the given
 * Connection. No route here carries a {database} placeholder, and only IsUserAccountLocked fills a
 * path parameter. The login variants post a login message to separate endpoints; only
 * LoginWithToken reads a reply back, while the others discard SendPost's result. The read calls
 * use SendGet with empty placeholder and query arrays and return the deserialized reply.
 */
namespace TorroVan.Services.API {

///
public class Server {
  /// <summary>
  /// The private constructor prevents instances; all members are static.
  /// </summary>
  private Server () {}
  ///
  public static void LoginWithFullCredentials (TorroVan.Messages.MLogin login_, TorroVan.LowLevel.Connection connection_) {
    connection_.SendPost<object>(
      "/server/loginwithfullcredentials",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {}, login_);
  }
  ///
  public static void LoginFromTrustee (TorroVan.Messages.MLogin login_, TorroVan.LowLevel.Connection connection_) {
    connection_.SendPost<object>(
      "/server/loginfromtrustee",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {}, login_);
  }
  ///
  public static void LoginWithTicket (TorroVan.Messages.MLogin ticket_, TorroVan.LowLevel.Connection connection_) {
    // The ticket is sent as an MLogin body, the same message type the other login calls post.
    connection_.SendPost<object>(
      "/server/loginwithticket",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {}, ticket_);
  }
  ///
  public static TorroVan.Messages.MLogin LoginWithToken (TorroVan.Messages.MLogin token_, TorroVan.LowLevel.Connection connection_) {
    // This is the only login call that returns the server's reply, which is deserialized as
    // MLogin.
    return connection_.SendPost<TorroVan.Messages.MLogin>(
      "/server/loginwithtoken",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {}, token_);
  }
  ///
  public static void LoginAsDatabasesAdministrator (TorroVan.Messages.MLogin login_, TorroVan.LowLevel.Connection connection_) {
    connection_.SendPost<object>(
      "/server/loginasdatabaseadministrator",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {}, login_);
  }
  ///
  public static void Logout (TorroVan.LowLevel.Connection connection_) {
    // This posts a null body with no parameters, and nothing is read back.
    connection_.SendPost<object>(
      "/server/logout",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {}, null);
  }
  ///
  public static void ResetAndSendPassword (TorroVan.Messages.MPasswordReset reset_, TorroVan.LowLevel.Connection connection_) {
    connection_.SendPost<object>(
      "/server/resetpassword",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {}, reset_);
  }
  ///
  public static System.Collections.Generic.IList<TorroVan.Messages.MSessionInfo> GetSessions (TorroVan.LowLevel.Connection connection_) {
    // This is a GET with all four arrays empty, and the reply is deserialized as a list of
    // MSessionInfo.
    return connection_.SendGet<System.Collections.Generic.IList<TorroVan.Messages.MSessionInfo>>(
      "/server/sessions",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {},
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {});
  }
  ///
  public static TorroVan.Messages.MString CreateTicket (TorroVan.Messages.MTicketCreateData createDate_, TorroVan.LowLevel.Connection connection_) {
    // The create data is posted as the body, and the reply is read as an MString.
    return connection_.SendPost<TorroVan.Messages.MString>(
      "/server/ticket",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {}, createDate_);
  }

  ///
  public static void TestLoginWithFullCredentials (TorroVan.Messages.MServerLoginData data_, TorroVan.LowLevel.Connection connection_) {
    // This posts MServerLoginData rather than MLogin to /server/test and returns nothing to the
    // caller.
    connection_.SendPost<object>(
      "/server/test",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {}, data_);
  }
  ///
  public static TorroVan.Messages.MServerInformation GetServerInformation (TorroVan.LowLevel.Connection connection_) {
    return connection_.SendGet<TorroVan.Messages.MServerInformation>(
      "/server/info",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {},
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {});
  }
  ///
  public static TorroVan.Messages.MDate GetServerTime (TorroVan.LowLevel.Connection connection_) {
    return connection_.SendGet<TorroVan.Messages.MDate>(
      "/server/servertime",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {},
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {});
  }
  ///
  public static TorroVan.Messages.MBool IsUserAccountLocked (TorroVan.Messages.MCode user_, TorroVan.LowLevel.Connection connection_) {
    // This is the only server route with a placeholder: user_ fills {user}, and the reply is read
    // as an MBool.
    return connection_.SendGet<TorroVan.Messages.MBool>(
      "/server/user/code({user})/locked",
      new string[] { "user" },
      new TorroVan.LowLevel.IMessage[] { user_ },
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {});
  }

}

}
