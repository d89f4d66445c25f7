/*
 * Pairs a ScanOperation with a localized display name. All offers two shared instances,
 * InsertAfter and InsertBefore, while Append builds a new instance on each access.
 */
using System.Collections.Generic;
using System.ComponentModel;
using WPFLocalizeExtension.Engine;
using IPSxCore;

namespace SydaDor
{
    public class ScanMode : INotifyPropertyChanged
    {
        public ScanOperation Mode { get; private set; }
        /// <summary>
        /// Looked up by the integer value of Mode, so the order of this array must follow the
        /// numbering of ScanOperation.
        /// </summary>
        private static string[] names = new[] { "AppendSimple", "InsertBefore", "InsertAfter", "Replace" };
        /// <summary>
        /// These two instances are built once and shared by every caller of All.
        /// </summary>
        private static ScanMode[] listOfAllScanModes = new[] { new ScanMode { Mode = ScanOperation.InsertAfter }, new ScanMode { Mode = ScanOperation.InsertBefore } };

        public static ScanMode Append { get { return new ScanMode { Mode = ScanOperation.Append }; } }

        public override string ToString()
        {
            return LocalizeDictionary.GetString(names[(int) Mode]);
        }

        public static IEnumerable<ScanMode> All
        {
            get { return listOfAllScanModes; }
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));

        }
        #endregion
    }
}
