using System.Collections.Generic;

namespace DrareNo.Base
{
    /// <summary>
    /// Settings the host gives every connector, whatever its configuration XML holds.
    /// </summary>
    public class Config
    {
        /// <summary>
        /// Folder the connectors are loaded from; a connector chaining to another one loads it
        /// from here.
        /// </summary>
        public string BaseDirectory { get; set; }

        /// <summary>
        /// False when the host runs with no user present (service, server): no dialog may open.
        /// </summary>
        public bool IsInteractive { get; set; } = true;

        /// <summary>
        /// Batch and document types met in the fields sent so far ("Batch.Type" and
        /// "Document.Type"); a field "&lt;type&gt;.&lt;name&gt;" belongs to one of them.
        /// </summary>
        public List<ObjectType> Types { get; } = new List<ObjectType>();
    }
}
