/*
 * Turns script files into loaded assemblies and exposes their public methods as script functions.
 * CompileScripts sorts scripts by language. Each C# or VB group is compiled from source into one
 * in-memory assembly, after PrepareSourceCode marks lines that look like public method
 * declarations with a DisplayName attribute holding the script's position in its group. "dll"
 * scripts are loaded one at a time from their compiled files. Assemblies are cached in
 * ScriptAssemblies per script list, and SetAssembly maps each public method back to its script
 * through that attribute, attaching comment text that ParseComments must first read into the
 * shared static Comments dictionary.
 */
using IPSx.Api;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace IPSxCore
{
    /// <summary>
    /// Performs compilation of scripts
    /// </summary>
    /// <remarks>
    /// <para>
    /// In compilation we group scripts in scriptType.language. Every group is a separate thing.
    /// </para>
    /// </remarks>
    class ScriptTypeCompilation
    {
        /// <summary>
        /// Script lines starting with this keyword, in any letter case, name an extra assembly;
        /// PrepareSourceCode comments such lines out and adds the reference to the group's compiler
        /// parameters.
        /// </summary>
        public const string refKeyWord = "#reference";

        /// <summary>
        /// Compile a collection of scripts
        /// </summary>
        /// <param name="scripts">A collection of scripts to compile</param>
        public void CompileScripts(ScriptTypeCollection scripts)
        {
            // Group compilation of scripts.

            List<ScriptType> csScripts = new List<ScriptType>();
            List<ScriptType> vbScripts = new List<ScriptType>();
            List<ScriptType> dllScripts = new List<ScriptType>();
            
            // Scripts whose language is none of "cs", "vb" or "dll" join no group and are left
            // untouched.
            foreach(ScriptType script in scripts)
            {
                string language = script.GetLanguage();
                if(language == "cs")
                    csScripts.Add(script);
                else if(language == "vb")
                    vbScripts.Add(script);
                else if(language == "dll")
                    dllScripts.Add(script);
            }

            // Each language group is one compilation, so all C# scripts share one assembly and all
            // VB scripts another.
            if(csScripts.Any())
                CompileScripts(csScripts, new CSharpCodeProvider());

            if(vbScripts.Any())
                CompileScripts(vbScripts, new VBCodeProvider());

            // a class library contains all necessary scripts
            // that is why it became simple cause we don't need to combine assemblies
            if(dllScripts.Any())
                ReadAssemblies(dllScripts);
        }

        /// <summary>
        /// Maps documentation member IDs (the XML name attribute without its "M:" prefix) to that
        /// member's inner XML; entries are only added or overwritten, so comments parsed for one
        /// group stay visible to later groups.
        /// </summary>
        static readonly Dictionary<string, string> Comments = new Dictionary<string, string>();

        /// <summary>
        /// Attach assemblies to scripts and init class properties
        /// </summary>
        /// <param name="scripts"></param>
        /// <param name="assembly"></param>
        private void SetAssembly(List<ScriptType> scripts, Assembly assembly)
        {
            //Reset given scripts
            foreach(ScriptType script in scripts)
            {
                script.Assembly = assembly;
                script.Functions.Clear();
            }
            // Because every script was reset above, a null assembly leaves the group with no
            // assembly and empty function lists.
            if(assembly == null)
                return;

            System.Type IEventListenerType = typeof(IEventListener);

            foreach(System.Type type in assembly.GetTypes())
            {
                // Only top-level public classes are scanned; structs, interfaces and nested
                // classes are skipped.
                if(!type.IsClass || !type.IsPublic)
                    continue;

                //My.MyProject
                string qualifiedClassName = type.FullName;
                // Skips the classes the VB compiler generates in its My namespace, which are not
                // script classes.
                if(qualifiedClassName.StartsWith("My.My"))
                    continue;

                //Create a common instance for all the methods
                object instance = ScriptAssemblies.Instance.GetInstance(scripts, qualifiedClassName);
                // A class without an instance is skipped whole, so none of its methods, static
                // ones included, become functions.
                if(instance == null)
                    continue;

                // An IEventListener class gives its single instance to every script in the group,
                // and each script is registered with GlobalContext.
                if(IEventListenerType.IsAssignableFrom(type))
                {
                    foreach(ScriptType scriptType in scripts)
                    {
                        scriptType.EventListener = instance as IEventListener;

                        GlobalContext.Register(scriptType);
                    }
                }

                // GetMethods also returns inherited and static public methods and property
                // accessors, hence the System.Object filter below.
                foreach(MethodInfo method in type.GetMethods())
                {
                    if(method.DeclaringType != null && method.DeclaringType.FullName.Equals("System.Object"))
                        continue; //Skips base object

                    ScriptType script = null;
                    // An index outside the group, for example 3 in a group of two, attaches the
                    // method to no script.
                    int scriptIndex = MethodToScriptIndex(method);
                    if(scriptIndex >= 0 && scriptIndex < scripts.Count)
                        script = scripts[scriptIndex];

                    if(script != null)
                    {
                        // All functions of one class share the same instance, so they act on the
                        // same object state.
                        FunctionType functionType = new FunctionType(method, instance);
                        SetComment(functionType, method);
                        script.Functions.Add(functionType);
                    }
                }
            }
        }

        /// <summary>
        /// A method without the attribute, or whose DisplayName is not an integer, yields 0
        /// (TryParse sets its out value to 0 on failure), so it goes to the first script; for a
        /// dll, bound as a one-script list, that is the dll's own script.
        /// </summary>
        private static int MethodToScriptIndex(MethodInfo methodInfo)
        {
            int retValue = 0;

            object[] attributte = methodInfo.GetCustomAttributes(typeof(DisplayNameAttribute), false);

            if(attributte != null && attributte.Length > 0)
            {
                var displayNameAttrib = attributte[0] as DisplayNameAttribute;
                int.TryParse(displayNameAttrib.DisplayName, out retValue);
            }

            return retValue;
        }

        /// <summary>
        /// Compile given scripts with a given compiler
        /// </summary>
        /// <param name="scripts">Scripts collection</param>
        /// <param name="compiler">Code provider. Prepared and configured CSharpCodeProvider/VBCodeProvider</param>
        private void CompileScripts(List<ScriptType> scripts, CodeDomProvider compiler)
        {
            // A cached group is only re-bound, without reading or compiling any file.
            Assembly assembly = ScriptAssemblies.Instance.Get(scripts);

            if(assembly != null)
            {
                SetAssembly(scripts, assembly);
                return;
            }

            string xmlDoc = null;

            try
            {
                // Receives the XML documentation the compiler writes through the /doc option; the
                // finally block deletes it.
                xmlDoc = Path.GetTempFileName();

                CompilerParameters cp = MakeCompilerParameters(xmlDoc);

                List<string> sources = new List<string>();
                int index = 0;
                foreach(ScriptType script in scripts)
                {
                    script.Prepare();

                    string path = script.FullPath;

                    // Missing files still take an (empty) source and an index, so indexes and
                    // the compiler's file numbers match positions in the scripts list.
                    if(string.IsNullOrEmpty(path) || !File.Exists(path))
                    {
                        sources.Add(string.Empty);
                        index++;
                        continue;
                    }

                    // index is the script's list position and becomes the number in its
                    // DisplayName attributes.
                    string sourceCode = PrepareSourceCode(script, path, cp, index);
                    sources.Add(sourceCode);
                    index++;
                }

                // Sources go in list order; the provider numbers its temporary files by that
                // position, which FindScriptIndexByName relies on.
                CompilerResults cr = compiler.CompileAssemblyFromSource(cp, sources.ToArray());

                // On errors the method returns before caching or binding; warnings alone do not
                // stop it.
                if(HandleCompilationErrors(scripts, cr))
                    return;

                // Must precede SetAssembly, since SetComment looks comments up while each function
                // is built.
                ParseComments(xmlDoc);

                ScriptAssemblies.Instance.Set(scripts, cr.CompiledAssembly);

                SetAssembly(scripts, cr.CompiledAssembly);
            }
            catch(Exception ex)
            {
                // Any exception, such as an unreadable file, sets the same message on every script
                // of the group.
                foreach(ScriptType s in scripts)
                    s.ErrorMessage = ex.Message;
            }
            finally
            {
                FileIO.TryDelete(xmlDoc);
            }
        }

        private void ReadAssemblies(List<ScriptType> scripts)
        {
            // One list reused for every dll, so each is cached and bound on its own through the
            // list-based ScriptAssemblies and SetAssembly calls.
            var list = new List<ScriptType>(1) { null }; //Resusable list for ScriptAssemblies call

            foreach(ScriptType script in scripts)
            {
                list[0] = script;

                //Read existing compiled file

                Assembly assembly = ScriptAssemblies.Instance.Get(list);

                if(assembly == null)
                {
                    // Not cached yet: load the compiled file, store it, then read back what the
                    // cache holds for this script.
                    script.ReadAssembly();

                    ScriptAssemblies.Instance.Set(list, script.Assembly);
                    assembly = ScriptAssemblies.Instance.Get(list);
                }

                script.CheckIsDefaultSigned();

                // Documentation is looked for beside the dll under the same name, e.g. Tools.dll
                // and Tools.xml, and parsed before binding.
                string path = Path.ChangeExtension(script.FullPath, "xml");

                if(File.Exists(path))
                {
                    ParseComments(path);
                }

                SetAssembly(list, assembly);
            }
        }

        /// <summary>
        /// Make compiler options
        /// </summary>
        /// <returns></returns>
        private static CompilerParameters MakeCompilerParameters(string xmlDoc)
        {
            // Output stays in memory, so no assembly file is written; WarningLevel 4 reports all
            // warnings.
            CompilerParameters cp = new CompilerParameters()
            {
                WarningLevel = 4,
                GenerateInMemory = true,
            };

            // Quoted so a temporary path containing spaces stays a single /doc argument.
            cp.CompilerOptions = "/doc:\"" + xmlDoc + "\"";

            // Resolved through FullReference, so a copy beside the host assembly is preferred.
            cp.ReferencedAssemblies.Add(FullReference("PresentationCore"));
            cp.ReferencedAssemblies.Add(FullReference("PresentationFramework"));
            cp.ReferencedAssemblies.Add(FullReference("System"));
            cp.ReferencedAssemblies.Add(FullReference("System.Core"));
            cp.ReferencedAssemblies.Add(FullReference("System.Data"));
            cp.ReferencedAssemblies.Add(FullReference("System.Xaml"));
            cp.ReferencedAssemblies.Add(FullReference("System.Xml"));
            cp.ReferencedAssemblies.Add(FullReference("WindowsBase"));
            cp.ReferencedAssemblies.Add(FullReference("IPSxApi"));

            return cp;
        }

        /// <summary>
        /// Add "DisplayName(script_id)" attribute to every method
        /// </summary>
        /// <param name="script"></param>
        /// <param name="path"></param>
        /// <param name="cp"></param>
        /// <param name="scriptIndex"></param>
        /// <returns></returns>
        private static string PrepareSourceCode(ScriptType script, string path, CompilerParameters cp, int scriptIndex)
        {
            // Only "cs" gets C# handling; every other language takes the VB rules.
            bool csLanguage = script.GetLanguage() == "cs";

            Regex method = null;
            if(csLanguage)
            {
                // Not anchored, so text may precede public; "    public static int Add(int a, int
                // b)" matches with method "Add".
                method = new Regex(@"(public)\s+(static\s|virtual\s|abstract\s|override\s)?\S+\s+(?<method>[a-zA-Z][a-zA-Z\<\>_0-9]*)\s*\(.*");
            }
            else
            {
                // Only Public Function lines match, so Public Sub declarations get no attribute
                // and map to index 0.
                method = new Regex(@"(Public Function)\s+(?<method>[a-zA-Z][a-zA-Z\<\>_0-9]*)\s*\(.*");
            }

            StringBuilder strSource = new StringBuilder();
            using(StreamReader sr = new StreamReader(path))
            {
                if(csLanguage)
                {
                    // This extra first line pushes every C# line down by one, which the -1
                    // correction in HandleCompilationErrors undoes.
                    strSource.Append("#pragma Warning disable 1591\n");
                    // to disable xml comments warnings
                }

                string line;

                while((line = sr.ReadLine()) != null)
                {
                    // add #reference
                    if(line.StartsWith(refKeyWord, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The reference line is kept as a comment, so line numbers after it do not
                        // shift.
                        strSource.Append(csLanguage ? "//" : "'");
                        // to neglect in the source code

                        string assemblyReference = line.Substring(refKeyWord.Length + 1);
                        // The name follows the keyword and one separator, e.g. "#reference Tools"
                        // gives "Tools", resolved to a path ending in Tools.dll; since cp serves
                        // the whole group, the reference applies to all its scripts.
                        if(!string.IsNullOrEmpty(assemblyReference))
                        {
                            string reference = FullReference(assemblyReference);
                            if(!cp.ReferencedAssemblies.Contains(reference))
                                cp.ReferencedAssemblies.Add(reference);
                        }
                    }

                    Match m = method.Match(line);
                    if(m.Success)
                    {
                        if(csLanguage)
                        {
                            string section = line.Trim().Substring(0, 2);
                            if(section != "/*" && section != "//")
                            {
                                // The attribute shares the declaration's line, so line numbers
                                // stay aligned with the file.
                                line = string.Format("[DisplayName(\"{0}\")] {1}", scriptIndex, line);
                            }
                        }
                        else
                        {
                            string section = line.Trim().Substring(0, 1);
                            if(section != "'")
                            {
                                line = string.Format("<DisplayName(\"{0}\")> {1}", scriptIndex, line);
                            }
                        }

                    }

                    strSource.AppendLine(line);
                }
            }

            return strSource.ToString();
        }

        /// <summary>
        /// Logs errors and attach them to ScriptType classes
        /// </summary>
        /// <param name="scripts">scripts to attach errors to</param>
        /// <param name="cr">compiler results</param>
        /// <returns>true if there were errors during compilation</returns>
        private static bool HandleCompilationErrors(List<ScriptType> scripts, CompilerResults cr)
        {
            //Drop previous errors
            foreach(ScriptType s in scripts)
                s.ClearErrors();

            // Warnings also set an ErrorMessage, although only errors make the method return true.
            if(cr.Errors.HasErrors || cr.Errors.HasWarnings)
            {
                int index = 0;
                StringBuilder[] errorLogs = new StringBuilder[scripts.Count];
                foreach(CompilerError error in cr.Errors)
                {
                    // VB error BC2008 is dropped before it reaches any log.
                    if(error.ErrorNumber == "BC2008")
                    {
                        //Basically this error is about ignored attributes
                        //But casue itFew scrippts are combined to a single DLL we have to ignore this error
                        continue;
                    }

                    // Errors without a file name are charged to the first script.
                    if(!string.IsNullOrEmpty(error.FileName))
                        index = FindScriptIndexByName(error.FileName);
                    else
                        index = 0;

                    if(errorLogs[index] == null)
                    {
                        // Logs are created lazily, so only scripts with at least one message get a
                        // new ErrorMessage.
                        errorLogs[index] = new StringBuilder("Compiling expression: ");
                    }

                    var script = scripts[index];
                    int lineCorrection = script.GetLanguage() == "cs" ? -1 : 0;

                    errorLogs[index].AppendFormat("({0}, {1}): error: {2}\n", error.Line + lineCorrection, error.Column, error.ErrorText);
                    script.Add(error, lineCorrection);
                }

                index = 0;
                foreach(StringBuilder sb in errorLogs)
                {
                    if(sb != null)
                    {
                        scripts[index].ErrorMessage = sb.ToString();
                    }

                    index++;
                }
            }

            return cr.Errors.HasErrors;
        }

        /// <summary>
        /// Recovers the position from a compiler file name: "C:\Temp\abc.2.cs" becomes
        /// "C:\Temp\abc.2", and the text after the last dot parses to 2; anything unparsable yields
        /// 0.
        /// </summary>
        private static int FindScriptIndexByName(string scriptName)
        {
            int retValue = 0;
            try
            {
                string name = Path.ChangeExtension(scriptName, null);
                retValue = int.Parse(name.Substring(name.LastIndexOf('.') + 1));
            }
            catch { }

            return retValue;
        }

        /// <summary>
        /// Rebuilds the documentation member ID: class full name, dot, method name, plus full
        /// parameter type names in parentheses separated by commas without spaces, e.g.
        /// "A.B.Sum(System.Int32,System.Int32)"; a parameterless method gets no parentheses, and
        /// only an exact match picks up a comment.
        /// </summary>
        private void SetComment(FunctionType function, MethodInfo methodInfo)
        {
            ParameterInfo[] param = methodInfo.GetParameters();
            string methodName = methodInfo.ReflectedType.FullName + "."
                + methodInfo.Name;
            if(param != null && param.Count() > 0)
            {
                methodName += "(";
                for(int i = 0; i < param.Count(); i++)
                {
                    if(i != 0)
                        methodName += ",";
                    methodName += param[i].ParameterType.FullName;
                }
                methodName += ")";
            }

            if(Comments.Keys.Contains(methodName))
                function.FullComment = Comments[methodName];
        }

        /// <summary>
        /// Reads from the root element until the reader climbs back to its depth, keeping the inner
        /// XML of members whose name starts with "M:", that is methods; types, properties and
        /// fields are ignored.
        /// </summary>
        private static void ParseComments(string path)
        {
            using(XmlReader reader = XmlReader.Create(path, new XmlReaderSettings()))
            {
                int startDepth = reader.Depth;
                reader.MoveToContent();
                do
                {
                    reader.Read();
                    // End tags named "member" carry no name attribute, so the null check below
                    // skips them.
                    if(!reader.Name.Equals("member"))
                        continue;

                    var name = reader.GetAttribute("name");
                    if(name != null && name.StartsWith("M:"))
                        Comments[name.Substring(2)] = reader.ReadInnerXml();
                } while(reader.Depth > startDepth) ;
            }
        }

        /// <summary>
        /// Makes a full path to references. Also adds .dll to relative references
        /// </summary>
        /// <param name="relativeReference"></param>
        /// <returns></returns>
        private static string FullReference(string relativeReference)
        {
            // Order: a file beside this assembly, then a loaded assembly with the same simple
            // name, then a partial-name load; if all fail, the bare file name is returned for the
            // compiler to resolve.
            Assembly assembly = Assembly.GetExecutingAssembly();
            string locationPath = Path.GetDirectoryName(assembly.Location);
            // "System.Xml" becomes "System.Xml.dll"; names already ending in .dll, in any case,
            // are kept.
            if(!relativeReference.EndsWith(".dll", StringComparison.InvariantCultureIgnoreCase))
                relativeReference += ".dll";

            string absoluteReference = Path.Combine(locationPath, relativeReference);
            if(File.Exists(absoluteReference))
                //Exists near main assembly
                return absoluteReference;

            absoluteReference = Path.GetFileNameWithoutExtension(relativeReference);

            //try to get loaded assembly
            foreach(Assembly loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if(string.Compare(loadedAssembly.GetName().Name, absoluteReference, true) == 0)
                    return loadedAssembly.Location;
            }

            //Explicit load
            try
            {
                // Load errors are swallowed so the lookup falls through to the plain file name.
                Assembly referenceLoaded = Assembly.LoadWithPartialName(absoluteReference);
                if(referenceLoaded != null)
                {
                    return referenceLoaded.Location;
                }
            }
            catch { }

            return relativeReference;
        }
    }
}
