/*
 * Nested helper types for the ODBC wrapper: Context holds the current folder node that rule
 * processing moves along, Bob50Sql pairs a statement with its positional parameters for later
 * cleanup, and OdbcWrapper imports the odbc32 calls used to list data sources.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using DrareNo.Base;
using System.Runtime.InteropServices;
using System.Text;

namespace DrareNo.ODBC
{
    partial class Wrapper
    {
        public class Context
        {
            public string CurrentNode;
        }

        /// <summary>
        /// The constructor creates Parameters, so callers can add values right after construction.
        /// </summary>
        protected class Bob50Sql
        {
            public string Sql;
            public List<string> Parameters;

            public Bob50Sql()
            {
                Parameters = new List<string>();
            }
        }

        public static class OdbcWrapper
        {
            [DllImport("odbc32.dll")]
            public static extern short SQLDataSources(IntPtr EnvHandle, ushort Direction,
                StringBuilder ServerName, short ServerNameBufferLenIn,
                ref short ServerNameBufferLenOut, StringBuilder Driver,
                short DriverBufferLenIn,
                ref short DriverBufferLenOut);

            [DllImport("odbc32.dll")]
            public static extern short
                SQLAllocEnv(ref IntPtr EnvHandle);
        }
    }
}
