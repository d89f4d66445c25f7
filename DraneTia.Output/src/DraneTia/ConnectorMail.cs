namespace DraneTia
{
	/// <summary>
	/// The mail connector. The background programs (the service and its console workers) set
	/// IsPegasusMode: there mails go out without a user to answer a mail program's dialog.
	/// </summary>
	public class ConnectorMail
	{
		public static bool IsPegasusMode { get; set; }
	}
}
