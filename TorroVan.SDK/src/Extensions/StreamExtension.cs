/*
 * Copies a readable stream into an isolated storage file stream. The destination is checked for
 * null first. A stream that can neither read nor write is treated as closed. The source must be
 * readable and the destination writable before the private helper moves the bytes in 4096-byte
 * chunks.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace TorroVan.SDK.Extensions
{
	/// <summary>
	/// TorroVan SDK Stream extension
	/// </summary>
	public static class StreamExtension
	{
		public static void CopyTo(this Stream ThisStream, IsolatedStorageFileStream Destination)
		{
			if (Destination == null)
			{
				throw new ArgumentNullException("destination");
			}

			if (!ThisStream.CanRead && !ThisStream.CanWrite)
			{
				throw new ObjectDisposedException(null, "Source stream is disposed or closed!");
			}

			if (!Destination.CanRead && !Destination.CanWrite)
			{
				throw new ObjectDisposedException("Destination", "Destination stream is disposed or closed!");
			}

			if (!ThisStream.CanRead)
			{
				throw new NotSupportedException("Not supported exception! (Unreadable stream)");
			}

			if (!Destination.CanWrite)
			{
				throw new NotSupportedException("Not supported exception! (Unwritable stream)");
			}
			
			InternalCopyTo(ThisStream, Destination, 4096);
		}

		private static void InternalCopyTo(this Stream Source, Stream destination, int bufferSize)
		{
			int count;
			byte[] buffer = new byte[bufferSize];
			// A Read result of 0 marks the end of the source, and each write uses only the count
			// actually read, so a final read of 100 bytes writes 100 bytes, not 4096.
			while ((count = Source.Read(buffer, 0, buffer.Length)) != 0)
			{
				destination.Write(buffer, 0, count);
			}
		}
	}
}
