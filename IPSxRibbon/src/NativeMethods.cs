using System;
using System.Runtime.InteropServices;

namespace IPSxRibbon
{
    /// <summary>user32 calls of the main window.</summary>
    public static class User32
    {
        /// <summary>The same string gives the same message id in every process.</summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int RegisterWindowMessage(string message);
    }

    /// <summary>The WM_WINDOWPOSCHANGING payload (flags bit 2 is SWP_NOMOVE).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPOS
    {
        public IntPtr hwnd;
        public IntPtr hwndInsertAfter;
        public int x;
        public int y;
        public int cx;
        public int cy;
        public int flags;
    }

    /// <summary>The WM_COPYDATA payload: dwData tells what lpData (cbData bytes) holds.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CopyDataStruct
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    /// <summary>
    /// What the command line (-scan, -nb, -nd, -project&lt;name&gt;) or another instance (by
    /// WM_COPYDATA) asks the window to do once a project is open. Laid out flat so it can be
    /// copied between processes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class AutomaticOptions
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool Scan;
        [MarshalAs(UnmanagedType.Bool)]
        public bool NewBatch;
        [MarshalAs(UnmanagedType.Bool)]
        public bool NewDocument;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string ProjectName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string FromFolder;

        public void Copy(AutomaticOptions options)
        {
            Scan = options.Scan;
            NewBatch = options.NewBatch;
            NewDocument = options.NewDocument;
            ProjectName = options.ProjectName;
            FromFolder = options.FromFolder;
        }

        /// <summary>Once done, nothing is asked any more.</summary>
        public void Clear()
        {
            Scan = NewBatch = NewDocument = false;
            ProjectName = FromFolder = null;
        }
    }
}
