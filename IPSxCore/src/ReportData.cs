/*
 * Holds one report record: who and where the activity ran, when it ran, what kind of activity it
 * was, and which node it touched.
 */
using System;

namespace IPSxCore
{
    public class ReportData
    {
        public string ComputerName { get; set; }

        public string WinUser { get; set; }

        public string IpsUser { get; set; }

        public string Project { get; set; }

        public DateTime Timestamp;

        public ActivityCategory ActivityCategory { get; set; }

        public ActivityId ActivityId { get; set; }

        public string NodeId { get; set; }

        /// <summary>
        /// Joins four identity fields with dots, so host "PC1", Windows user "w", project "P" and
        /// user "u" give "PC1.w.P.u"; null parts become empty.
        /// </summary>
        public string HeaderId => ComputerName + "." + WinUser + "." + Project + "." + IpsUser;
    }
}
