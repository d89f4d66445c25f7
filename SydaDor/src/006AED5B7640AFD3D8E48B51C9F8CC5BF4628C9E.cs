/*
 * Two parameter objects carry what one node or flow execution needs: inputs, an output, where to
 * insert results, mode flags, an operation and a page limit. ExecutionScanContext takes a ScanFlow
 * and ExecutionContext takes a DataFlow; otherwise they match member for member. Every property
 * has a private setter, so a context cannot change after it is built. The constructors that take a
 * flow turn a folder insert point into that folder's parent.
 */
using System.Collections.Generic;
using System.Linq;
using IPSxCore;

namespace SydaDor
{
    public class ExecutionScanContext
    {
        #region Constructors

        /// <summary>
        /// Leaves Flow, Input, Output, InsertPoint and ScanContext null, all flags false and
        /// MaxPages 0, not uint.MaxValue.
        /// </summary>
        public ExecutionScanContext(ScanOperation operation, IEnumerable<Node> inputs)
        {
            Operation = operation;
            Inputs = inputs;
        }
        public ExecutionScanContext(ScanOperation operation, IEnumerable<Node> inputs, Node output)
        {
            Operation = operation;
            Inputs = inputs;
            Output = output;
        }
        // create the context for a specific node/flow execution
        public ExecutionScanContext(ScanFlow flow, Node input, Node output, Node insertPoint, bool isRescanning, bool isFreeing, bool isAttaching, ScanOperation operation, uint maxPages = uint.MaxValue, ScanningContext scanningContext = null)
        {
            Flow = flow;
            Input = input;
            // Inputs always holds exactly one element, which is null when input is null.
            Inputs = new List<Node> {Input};
            Output = output;
            InsertPoint = insertPoint;
            // A folder insert point is swapped for its parent, so new items are placed relative to
            // the folder itself.
            if (insertPoint != null && insertPoint.Type == ItemType.Folder)
                // if point to a folder (in case of net application), we continue to insert to the folder using relative sort order
                InsertPoint = insertPoint.Parent;
            IsRescanning = isRescanning;
            IsFreeing = isFreeing;
            IsAttaching = isAttaching;
            Operation = operation;
            MaxPages = maxPages;
            ScanContext = scanningContext;
        }

        /// <summary>
        /// Input becomes the first of inputs, or stays null when inputs is null or empty.
        /// IsAttaching stays false and ScanContext stays null in this form.
        /// </summary>
        public ExecutionScanContext(ScanFlow flow, IEnumerable<Node> inputs, Node output, Node insertPoint, bool isRescanning, bool isFreeing, ScanOperation operation, uint maxPages = uint.MaxValue)
        {
            Input = null;
            Flow = flow;
            // Count() enumerates the whole sequence once before First() enumerates it again, so a
            // lazy sequence is walked twice.
            if (inputs!= null && inputs.Count() > 0)
                Input = inputs.First();
            Inputs = inputs;
            Output = output;
            InsertPoint = insertPoint;
            if (insertPoint != null && insertPoint.Type == ItemType.Folder)
                // if point to a folder (in case of net application), we continue to insert to the folder using relative sort order
                InsertPoint = insertPoint.Parent;
            IsRescanning = isRescanning;
            IsFreeing = isFreeing;
            Operation = operation;
            MaxPages = maxPages;
        }
        #endregion    // Constructors

        #region Properties

        public ScanFlow Flow { get; private set; }
        public Node Input { get; private set; }
        public IEnumerable<Node> Inputs { get; private set; }
        public Node Output { get; private set; }
        public Node InsertPoint { get; private set; }
        public bool IsRescanning { get; private set; }
        public bool IsFreeing { get; private set; }
        public bool IsAttaching { get; private set; }
        public ScanOperation Operation { get; private set; }
        /// <summary>
        /// Defaults to uint.MaxValue in the flow constructors, but is 0 when one of the two short
        /// constructors is used.
        /// </summary>
        public uint MaxPages { get; private set; }

        public ScanningContext ScanContext { get; private set; }

        #endregion    // Properties
    }



    public class ExecutionContext
    {
        #region Constructors

        /// <summary>
        /// Like the short ExecutionScanContext constructors, this leaves MaxPages at 0 and Flow,
        /// Input and InsertPoint null.
        /// </summary>
        public ExecutionContext(ScanOperation operation, IEnumerable<Node> inputs)
        {
            Operation = operation;
            Inputs = inputs;
        }
        public ExecutionContext(ScanOperation operation, IEnumerable<Node> inputs, Node output)
        {
            Operation = operation;
            Inputs = inputs;
            Output = output;
        }
        // create the context for a specific node/flow execution
        public ExecutionContext(DataFlow flow, Node input, Node output, Node insertPoint, bool isRescanning, bool isFreeing = false, bool isAttaching = false, ScanOperation operation = ScanOperation.None, uint maxPages = uint.MaxValue, ScanningContext scanningContext = null)
        {
            Flow = flow;
            Input = input;
            // Inputs is a one-element list, even when input is null.
            Inputs = new List<Node> {Input};
            Output = output;
            InsertPoint = insertPoint;
            if (insertPoint != null && insertPoint.Type == ItemType.Folder)
                // if point to a folder (in case of net application), we continue to insert to the folder using relative sort order
                InsertPoint = insertPoint.Parent;
            IsRescanning = isRescanning;
            IsFreeing = isFreeing;
            IsAttaching = isAttaching;
            Operation = operation;
            MaxPages = maxPages;
            ScanContext = scanningContext;
        }

        /// <summary>
        /// Takes the first element as Input when there is one. IsAttaching is never set here, so it
        /// is false.
        /// </summary>
        public ExecutionContext(DataFlow flow, IEnumerable<Node> inputs, Node output, Node insertPoint, bool isRescanning, bool isFreeing, ScanOperation operation, uint maxPages = uint.MaxValue)
        {
            Input = null;
            Flow = flow;
            if (inputs!= null && inputs.Count() > 0)
                Input = inputs.First();
            Inputs = inputs;
            Output = output;
            InsertPoint = insertPoint;
            if (insertPoint != null && insertPoint.Type == ItemType.Folder)
                // if point to a folder (in case of net application), we continue to insert to the folder using relative sort order
                InsertPoint = insertPoint.Parent;
            IsRescanning = isRescanning;
            IsFreeing = isFreeing;
            Operation = operation;
            MaxPages = maxPages;
        }
        #endregion    // Constructors

        #region Properties

        public DataFlow Flow { get; private set; }
        public Node Input { get; private set; }
        public IEnumerable<Node> Inputs { get; private set; }
        public Node Output { get; private set; }
        public Node InsertPoint { get; private set; }
        public bool IsRescanning { get; private set; }
        public bool IsFreeing { get; private set; }
        public bool IsAttaching { get; private set; }
        public ScanOperation Operation { get; private set; }
        public uint MaxPages { get; private set; }

        public ScanningContext ScanContext { get; private set; }

        #endregion    // Properties
    }
}
