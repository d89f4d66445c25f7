namespace FSXtractFSSetup.Zip
{
	/// <summary>
	/// Represents exception conditions specific to Zip archive handling
	/// </summary>
	public class ZipException : SharpZipBaseException
	{
		/// <summary>
		/// Initializes a new instance of the ZipException class.
		/// </summary>
		public ZipException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ZipException class with a specified error message.
		/// </summary>
		/// <param name="msg">A <see cref="string"/> that describes the error.</param>
		public ZipException(string msg) : base(msg)
		{
		}
	}
}
