using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TorroVan.LowLevel
{
    /**
     * This class allow to store error in the system
     */
    public class ErrorBag
    {
        /// <summary>
        /// Class to store entry.
        /// </summary>
        public class Entry
        {
            #region implemented by Entry
            /// <summary>
            /// Init.
            /// </summary>
            /// <param name="context">Context.</param>
            /// <param name="type">Type.</param>
            /// <param name="text">Text.</param>
            public Entry(string context, EntryType type, string text)
            {
                this.context = context;
                this.type = type;
                this.text = text;
            }
            #endregion

            public string context;
            public EntryType type;
            public string text;
        }
        #region implemented by ErrorBag
        /// <summary>
        /// Init.
        /// </summary>
        public ErrorBag()
        {
            // Clear also creates the lists, so it must run before any other member is used.
            Clear();
        }

        /// <summary>
        /// Represents the type of the enty.
        /// </summary>
        public enum EntryType {
            Error, Warning, Info
        }
        #endregion

        #region Class Methods

        /// <summary>
        /// Returns a string describing the bag of error.
        /// </summary>
        /// <returns>A string describing the bag of error.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Each entry becomes one line like "Error: (a.b) text", and an empty bag gives an
            // empty string.
            foreach (Entry entry in this.errorList)
            {
                sb.Append(entry.type.ToString());
                sb.Append(": (");
                sb.Append(entry.context);
                sb.Append(") ");
                sb.Append(entry.text);
                sb.Append("\n");
            }
            return sb.ToString();
        }
        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            this.numberOfErrors = 0;
            this.numberOfWarnings = 0;
            this.numberOfInfos = 0;
            // New lists are made rather than emptied, so views from GetEntries taken earlier still
            // show the old entries.
            this.contextStack = new List<string>();
            this.errorList = new List<Entry>();
        }

        /// <summary>
        /// Get the collection of entry in the bag
        /// </summary>
        /// <returns>A collection of entry.</returns>
        public IList<Entry> GetEntries()
        {
            // A read-only view over the live list: later AddEntry calls show through it until
            // Clear swaps the list.
            return new ReadOnlyCollection<Entry>(this.errorList);

        }

        /// <summary>
        /// Returns the active context
        /// </summary>
        /// <returns>The active context.</returns>
        public string GetContext()
        {
            if (this.contextStack.Count == 0)
            {
                // With no context pushed, entries get an empty context.
                return "";
            }
            return this.contextStack[this.contextStack.Count - 1];
        }

        /// <summary>
        /// Adds the context.
        /// </summary>
        /// <param name="context">Context.</param>
        public void PushContext(string context)
        {
            if (this.contextStack.Count > 0)
            {
                // Each level stores the full dotted path: pushing "a" then "b" stores "a.b", and a
                // pop brings back "a".
                context = this.contextStack[this.contextStack.Count - 1] + "." + context;
            }
            this.contextStack.Add(context);
        }

        /// <summary>
        /// Removes the context.
        /// </summary>
        public void PopContext()
        {
            // Throws ArgumentOutOfRangeException on an empty stack, so every pop needs an earlier
            // push.
            this.contextStack.RemoveAt(this.contextStack.Count-1);
        }

        /// <summary>
        /// Adds the entry.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="text">Text.</param>
        public void AddEntry(EntryType type, string text)
        {

            // Values outside the three enum members are still stored but counted under no type.
            switch (type)
            {
                case ErrorBag.EntryType.Error:
                    this.numberOfErrors++;
                    break;
                case ErrorBag.EntryType.Warning:
                    this.numberOfWarnings++;
                    break;
                case ErrorBag.EntryType.Info:
                    this.numberOfInfos++;
                    break;
            }

			// The entry keeps the context active at the moment of the call.
			this.errorList.Add(new Entry(this.GetContext(), type, text));
        }

        /// <summary>
        /// Adds the entry.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="text">Text.</param>
        /// <param name="parameters">Parameters.</param>
        public void AddEntry(EntryType type, string text, object[] parameters)
        {
            this.AddEntry(type, text);
        }

        /// <summary>
        /// Adds the entry in context.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="type">Type.</param>
        /// <param name="text">Text.</param>
        public void AddEntryInContext(string context, EntryType type, string text)
        {
            // Nests the context under the current one for this single entry, then restores the
            // stack as it was.
            this.PushContext(context);
            this.AddEntry(type, text);
            this.PopContext();
        }

        /// <summary>
        /// Gets the number of errors.
        /// </summary>
        /// <returns>The number of errors.</returns>
        public int GetNumberOfErrors()
        {
            return this.numberOfErrors;
        }

        /// <summary>
        /// GetNumberOfWarnings this instance.
        /// </summary>
        /// <returns>The number of warnings.</returns>
        public int GetNumberOfWarnings()
        {
            return this.numberOfWarnings;
        }

        /// <summary>
        /// Gets the number of infos.
        /// </summary>
        /// <returns>The number of infos.</returns>
        public int GetNumberOfInfos()
        {
            return this.numberOfInfos;
        }

        #endregion

        #region Private Class Attributes


        /// <summary>
        /// Number of errors
        /// </summary>
        private int numberOfErrors;

        /// <summary>
        /// Number of warnings
        /// </summary>
        private int numberOfWarnings;

        /// <summary>
        /// Number of infos
        /// </summary>
        private int numberOfInfos;

        /// <summary>
        /// The context entry stack
        /// </summary>
        private List<string> contextStack;

        /// <summary>
        /// The error list.
        /// </summary>
        private List<Entry> errorList;
        #endregion
    }
}
