/*
 * Reads the files dragged from Outlook out of a WPF data object. The constructor parses the
 * FileGroupDescriptorW block once into a name array, which GetFileCount and GetFileName index.
 * SaveFileContent asks the same data object, through its COM interface, for the FileContents entry
 * at one index and writes it to a path, so a name and its content share an index. The Win32
 * imports read and release the returned medium.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows;

namespace IPSxRibbon
{
    /// <summary>
    /// The files of a drag from Outlook (mails, attachments): their names come in the
    /// "FileGroupDescriptorW" format, their contents in "FileContents", one per index.
    /// </summary>
    public class CollectDropDataFromOutlook
    {
        // FILEDESCRIPTORW: 72 bytes of flags, sizes and times, then the 260-character name.
        private const int DescriptorSize = 592;
        /// <summary>
        /// Each descriptor's name starts this far in; after the 4-byte count, name i begins at 4 +
        /// i * 592 + 72, so index 1 starts at byte 668.
        /// </summary>
        private const int NameOffset = 72;

        private readonly System.Windows.IDataObject _data;
        private readonly string[] _names = new string[0];

        public CollectDropDataFromOutlook(System.Windows.IDataObject data)
        {
            _data = data;
            // Without the descriptor format, _names stays empty and GetFileCount returns 0.
            if (!(data.GetData("FileGroupDescriptorW") is MemoryStream descriptor))
                return;
            var bytes = descriptor.ToArray();
            // The block's first 4 bytes hold the number of descriptors.
            int count = BitConverter.ToInt32(bytes, 0);
            _names = new string[count];
            for (int i = 0; i < count; i++)
            {
                // 520 bytes are the 260 UTF-16 characters of the name field; the name ends at the
                // first null, which the split cuts at.
                string name = Encoding.Unicode.GetString(bytes, 4 + i * DescriptorSize + NameOffset, 520);
                _names[i] = name.Split('\0')[0];
            }
        }

        public int GetFileCount() => _names.Length;

        public string GetFileName(int index) => _names[index];

        /// <summary>Writes the content of the file at index to path.</summary>
        public void SaveFileContent(int index, string path)
        {
            // lindex picks the file by the same index as its name; either a stream or global
            // memory is accepted as the medium.
            var format = new FORMATETC
            {
                cfFormat = (short)DataFormats.GetDataFormat("FileContents").Id,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = index,
                tymed = TYMED.TYMED_ISTREAM | TYMED.TYMED_HGLOBAL
            };
            ((System.Runtime.InteropServices.ComTypes.IDataObject)_data).GetData(ref format, out STGMEDIUM medium);
            try
            {
                using (var file = File.Create(path))
                {
                    // A stream's length comes from Stat (flag 1 leaves out the name); global
                    // memory's comes from GlobalSize.
                    if (medium.tymed == TYMED.TYMED_ISTREAM)
                    {
                        var stream = (IStream)Marshal.GetObjectForIUnknown(medium.unionmember);
                        stream.Stat(out System.Runtime.InteropServices.ComTypes.STATSTG stat, 1);
                        var buffer = new byte[stat.cbSize];
                        stream.Read(buffer, buffer.Length, IntPtr.Zero);
                        file.Write(buffer, 0, buffer.Length);
                        Marshal.ReleaseComObject(stream);
                    }
                    else
                    {
                        var size = (int)GlobalSize(medium.unionmember);
                        var buffer = new byte[size];
                        Marshal.Copy(GlobalLock(medium.unionmember), buffer, 0, size);
                        GlobalUnlock(medium.unionmember);
                        file.Write(buffer, 0, size);
                    }
                }
            }
            finally
            {
                // Runs even when creating or writing the file throws, so the medium is released in
                // every case.
                ReleaseStgMedium(ref medium);
            }
        }

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref STGMEDIUM medium);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr handle);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr handle);

        [DllImport("kernel32.dll")]
        private static extern UIntPtr GlobalSize(IntPtr handle);
    }
}
