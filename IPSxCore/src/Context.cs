using System;
using System.Collections;
using System.Collections.Generic;

namespace IPSxCore
{

    /// <summary>
    /// Default context whose members do nothing or return neutral values; behaviour comes from
    /// overriding members in derived classes.
    /// </summary>
    public class Context : IContext
    {
        #region Public Method
        /// <summary>
        /// Deletes a batch.
        /// </summary>
        /// <param name="guid">Batch identifier</param>
        public virtual void DeleteBatch(Guid guid) { }

        /// <summary>
        /// Updates a batch.
        /// </summary>
        /// <param name="guid">Batch identifier</param>
        /// <param name="name">Name</param>
        /// <param name="hasPages">Whether the batch has pages</param>
        public virtual void UpdateBatch(Guid guid, String name, bool hasPages) { }

        /// <summary>
        /// Renames a batch.
        /// </summary>
        /// <param name="guid">Batch identifier</param>
        /// <param name="name">Name</param>
        public virtual void RenameBatch(Guid guid, string name) { }

        /// <summary>
        /// Closes a batch.
        /// </summary>
        /// <param name="guid">Batch identifier</param>
        public virtual void CloseBatch(Guid guid) { }

        /// <summary>
        /// Renames an item in the data.
        /// </summary>
        /// <param name="data">Data</param>
        /// <param name="name">Name</param>
        public virtual void Rename(IHierarchicalData data, String name) { }

        /// <summary>
        /// Search for a specific item in the data using its name.
        /// </summary>
        /// <param name="data">Data</param>
        /// <param name="name">Name</param>
        /// <returns>Founded data</returns>
        public virtual IHierarchicalData Search(IHierarchicalData data, String name)
        {
            // Returns null for every input, so callers must handle a missing result.
            return null;
        }

        public virtual void Refactor()
        { }
        public virtual void UpdateDataContext()
        { }

        public virtual bool HasPermissions(params string[] permissions)
        {
            // Grants every request, including a call with no permissions.
            return true;
        }

        /// <summary>
        /// Returns the culture.
        /// </summary>
        /// <returns>Culture</returns>
        public virtual Culture GetCulture()
        {
            // Returns a new instance on each call.
            return new Culture("EN-us");
        }

        public virtual IPSxCore.Expression.Variable GetFunction(IPSxCore.Expression.Function function)
        {
            return null;
        }
        public virtual IPSxCore.Expression.Variable FindVariable(string name)
        {
            return null;
        }
        public virtual List<IPSxCore.Expression.Variable> GetVariables()
        {
            // A new empty list on each call, so a caller can add to it without touching this
            // context.
            return new List<IPSxCore.Expression.Variable>();
        }
        public virtual List<IPSxCore.Expression.Variable> GetVariables(string type)
        {
            return new List<IPSxCore.Expression.Variable>();
        }
        public virtual List<IPSxCore.Expression.Variable> GetVariables(string name, string type, bool external)
        {
            return new List<IPSxCore.Expression.Variable>();
        }

        public virtual string GetParameter(string label)
        {
            return null;
        }
        /// <summary>
        /// Returns a batch, folder or document name.
        /// </summary>
        /// <param name="type">Data type</param>
        /// <param name="variables">Variables</param>
        public virtual String GetName(ItemType type, VariableCollection variables, string kind = null)
        {
            return null;
        }

        public virtual int GetCounter(ItemType type, string kind = null)
        {
            // -1 is the value returned when no counter is kept.
            return -1;
        }

        public virtual void SetCounter(ItemType type, string kind, int value)
        { }

        /// <summary>
        /// Returns the left and right counters.
        /// </summary>
        /// <param name="type">Data type</param>
        /// <param name="variables">Variables</param>
        /// <param name="delta">Delta increment</param>
        public virtual void GetCounters(ItemType type, ref VariableCollection variables, int delta = 0)
        { }

        public virtual void IncrementCounter(ItemType type, String name)
        { }

        public virtual void ResetCounter(ItemType type)
        { }

        public virtual void FinalizeCreation(object node, SetIsCreatingFct setIsCreating = null)
        { }
        public virtual bool Evaluate(string function, List<object> parameters, out object value)
        {
            value = null;
            // False means the function was not handled; value is then null.
            return false;
        }
        public virtual void SendEvent(IPSx.Api.ScriptEventArg arg)
        { }
        public virtual void ResetFingerPrint()
        { }
        public virtual IList GetZones()
        {
            // Null, not an empty list, so callers must check before enumerating.
            return null;
        }
        #endregion
    }
}
