/*
 * Holds the ScriptType children of a node, reads and writes them as XML, and recompiles them after
 * loading or adding a script. Read walks an element subtree and creates a ScriptType for each
 * matching element, then trims extra defaults and compiles. Write trims defaults before writing.
 * Evaluate lets callers run a script function by name, matching on argument count and a few
 * declared types, and wraps the call with the scripts' own GetLastError and ResetLastError
 * functions when they exist. Clone copies each child into a new collection that has the same
 * parent.
 */
using System;
using System.Collections.Specialized;
using System.Xml;
using WPFLocalizeExtension.Engine;
using System.Linq;
using System.IO;
using System.Windows.Media;
using System.Windows;
using IPSxCore.Expression;
using System.Collections.Generic;

namespace IPSxCore
{
    public partial class ScriptTypeCollection : HierarchicalDataCollection<ScriptType>
    {
        ScriptTypeCompilation _compiler;

        // properties

        public override string DisplayName
        {
            get { return LocalizeDictionary.GetString("Scripts"); }
        }

        public override ImageSource Icon
        {
            get { return Application.Current.TryFindResource("ScriptsImage") as ImageSource; }
        }

        public override ImageSource WarningOverlay
        {
            // The warning overlay image is returned only while HasError is true.
            get { return HasError ? Application.Current.TryFindResource("WarningOverlayImage") as ImageSource : null; }
        }

        public override object Clone()
        {
            ScriptTypeCollection clone = new ScriptTypeCollection(Parent);

            // The new collection is removed from Parent.Children, so the clone stays out of the
            // tree while keeping the parent reference.
            if (Parent.Children != null)
                Parent.Children.Remove(clone);

            foreach (ScriptType scriptType in this)
                clone.Add(scriptType.Clone() as ScriptType);

            return clone;
        }

        // event handlers

        void ScriptTypeCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each change notification received here triggers Update.
            Update();
        }

        // constructors and finalizer

        public ScriptTypeCollection(XmlReader xml, IHierarchicalData parent)
            : this(parent)
        {
            Read(xml);
        }

        // public methods

        public void Read(XmlReader xml)
        {
            // Existing children are cleared first, so reading replaces them rather than merging.
            Children.Clear();

            // The loop ends at the first node that is not deeper than this starting depth, or at
            // the end of input, which confines reading to this element's subtree.
            int depth = xml.Depth;

            do
            {
                if(xml.NodeType == XmlNodeType.Element)
                {
                    string elementName = xml.Name;

                    if (elementName.Equals("ScriptType", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The created object is not stored here; it is constructed with this
                        // collection as its parent.
                        new ScriptType(xml, this);
                    }
                }
            }
            while (xml.Read() && xml.Depth > depth);

            // Runs after every element has been read, so duplicate defaults across the whole list
            // are found.
            RemoveTwinDefaults();

            CompileScripts();
        }

        /// <summary>
        /// Keeps the first child flagged Default and removes the later ones. The i-- re-checks the
        /// item that moved into the removed slot; for example, defaults at indexes 1, 2 and 4 leave
        /// only 1.
        /// </summary>
        public void RemoveTwinDefaults()
        {
            bool defaultFound = false;

            for (int i = 0; i < Children.Count; i++)
            {
                if ((Children[i] as ScriptType).Default)
                {
                    if (defaultFound)
                    {
                        Children.RemoveAt(i);
                        i--;
                    }
                    else
                        defaultFound = true;
                }
            }
        }

        public void Write(XmlWriter xml)
        {
            // Trimming first ensures the written XML has at most one default script.
            RemoveTwinDefaults();

            xml.WriteStartElement("ScriptTypes");

            foreach (ScriptType scriptType in this)
                scriptType.Write(xml);

            xml.WriteEndElement();
        }

        public bool Evaluate(string functionName, List<object> parameters, out object value)
        {
            value = null;
            // The first pass finds the error helpers by exact, case-sensitive name. The inner
            // break stops only the current script's scan, so a later script with either name
            // replaces the earlier match.
            FunctionType getErrorFunction = null;
            FunctionType resetErrorFunction = null;

            foreach (ScriptType scriptType in this)
            {
                foreach (FunctionType functionType in scriptType.Functions)
                {
                    if (functionType.Name.Equals("GetLastError"))
                        getErrorFunction = functionType;
                    else if (functionType.Name.Equals("ResetLastError"))
                        resetErrorFunction = functionType;

                    if (getErrorFunction != null && resetErrorFunction != null)
                        break;
                }
            }

            foreach (ScriptType scriptType in this)
            {
                foreach (FunctionType functionType in scriptType.Functions)
                {
                    // The second pass invokes the first function whose name matches ignoring case,
                    // whose parameter count equals the argument count and whose checked parameter
                    // types all fit.
                    if (functionType.Name.Equals(functionName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (parameters.Count != functionType.Parameters.Count)
                            continue;

                        bool match = true;
                        for(int i = 0; i < functionType.Parameters.Count; i++)
                        {
                            FunctionParameter functionParameter = functionType.Parameters[i];
                            // Only String, Int/Integer and Bool/Boolean declarations are checked;
                            // a parameter with any other type name accepts any argument.
                            if(functionParameter.Type.Equals("String", System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                if(!(parameters[i] is string))
                                {
                                    match = false;
                                    break;
                                }
                            }
                            if (functionParameter.Type.Equals("Int", System.StringComparison.InvariantCultureIgnoreCase) ||
                                functionParameter.Type.Equals("Integer", System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (!(parameters[i] is int))
                                {
                                    match = false;
                                    break;
                                }
                            }
                            if (functionParameter.Type.Equals("Bool", System.StringComparison.InvariantCultureIgnoreCase) ||
                                functionParameter.Type.Equals("Boolean", System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                if(!(parameters[i] is bool))
                                {
                                    match = false;
                                    break;
                                }
                            }
                        }

                        if (!match)
                            continue;

                        // A match without a TypeInstance is skipped, and the search continues with
                        // the next function.
                        if (functionType.TypeInstance != null)
                        {
                            // Clears the scripts' error state before the call, so the check that
                            // follows reflects this invocation.
                            if (resetErrorFunction != null)
                                resetErrorFunction.Invoke(new List<object>());

                            value = functionType.Invoke(parameters);

                            if (getErrorFunction != null)
                            {
                                // A non-null message becomes a ScriptTypeException; value is
                                // already assigned, but true is never returned.
                                string message = getErrorFunction.Invoke(new List<object>()) as string;
                                if (message != null)
                                    throw new ScriptTypeException(message);
                            }

                            return true;
                        }
                    }
                }
            }

            // When nothing callable matches, value stays null.
            return false;
        }

        public ScriptType AddScript(string path)
        {
            // A missing file returns null before anything is created or compiled.
            if (!File.Exists(path))
                return null;

           ScriptType result = new ScriptType(this);
            result.GenerateName();

            string projectDirectory = SystemVariables.ProjectDirectory;

            // Paths under the project directory are stored as relative paths; Length + 1 also
            // drops the separator, so project C:\P and file C:\P\s\a.cs give s\a.cs.
            if (path.StartsWith(projectDirectory, System.StringComparison.InvariantCultureIgnoreCase))
                path = path.Substring(projectDirectory.Length + 1);

            result.Path = path;
            result.IsUserValidated = true;

            // Recompiles the collection after the new script's path and validation flag are set.
            CompileScripts();

            return result;
        }

        /// <summary>
        /// Compiles from scratch with a new ScriptTypeCompilation, which replaces the one held in
        /// _compiler.
        /// </summary>
        public void CompileScripts()
        {
            _compiler = new ScriptTypeCompilation();
            _compiler.CompileScripts(this);
        }

        /// <summary>
        /// Lets other types in this assembly raise property change notifications through the base
        /// OnPropertyChanged.
        /// </summary>
        internal void OnPropertyChanged(string propertyName
            )
        {
            base.OnPropertyChanged(propertyName);
        }
    }
}
