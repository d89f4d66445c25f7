using System;
using System.Runtime.InteropServices;

namespace IPSxCore
{
    public static class CopyData
    {
        //https://docs.microsoft.com/en-us/windows/win32/dataxchg/wm-copydata

        // To receive WM_COPYDATA messages, an application should derive from CWnd, then add
        // the ON_WN_COPYDATA() message map entry to its MessageMap. The application should
        // also define the handler function. The following is an example of the macro and 
        // function declarations:
        //
        // MessageMap entry : ON_WM_COPYDATA()
        //
        // Message Handler: BOOL OnCopyData( CWnd *pWnd, COPYDATASTRUCT *pCopyDataStruct );
        //
        // pWnd -- the window that sent the WM_COPYDATA message
        // pCopyDataStruct -- pointer to the COPYDATASTRUCT structure that was passed 
        // from the sender.

        #region Public Access

        const UInt32 WM_COPYDATA = 0x004A; // #define WM_COPYDATA 0x004A

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr window, // HWND hWnd given 
                                        UInt32 message, // UINT Msg
                                        Int32 wParam, //WPARAM wParam = 0
                                        ref COPYDATASTRUCT lParam // LPARAM lParam = pointer to a COPYDATASTRUCT structure that contains the data to be copied.
                                       );

        /// <summary>
        /// Sends a string to another window with WM_COPYDATA and returns the receiver's result. A
        /// null window handle sends nothing and returns 0.
        /// </summary>
        public static int SendCopyDataMessage(IntPtr window, int command, string message)
        {
            // LRESULT SendMessage(
            // (HWND) hWnd,     // handle of destination window
            // (UINT)Msg,       // message to send : WM_COPYDATA 0x004A
            // (WPARAM) wParam = 0, // depends on message
            // (LPARAM) lParam = 0  // depends on message; COPYDATASTRUCT

            int lRet = 0;

            if (window != IntPtr.Zero)
            {
                // The string goes across as UTF-16. The count given includes the two-byte
                // terminator that the marshaller appends, so the receiver can read the text as a
                // null-terminated string.
                Int32 byteSize = System.Text.Encoding.Unicode.GetByteCount(message);

                COPYDATASTRUCT cds = new COPYDATASTRUCT
                {
                    dwData = (IntPtr)command,
                    lpData = message,
                    cbData = byteSize + sizeof(char) * 1
                };

                // SendMessage blocks until the target window handles the message; the data is only
                // valid for the length of that call.
                lRet = SendMessage(window, WM_COPYDATA, 0, ref cds);
            }

            return lRet;
        }

        #endregion
    }
}
