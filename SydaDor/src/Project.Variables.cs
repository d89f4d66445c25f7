/*
 * Builds and caches the list of expression variables this project exposes, and reads and writes
 * its counters. The variable list is built once, on first use, from fixed project variables, page,
 * document, batch and output definitions, their operations and zones, project parameters,
 * validated script functions and, for invoice projects, custom variables. All lookups and filters
 * read that cached list, and Refactor clears it so the next access rebuilds it. Custom variables
 * are saved to and loaded from XML "Variable" elements keyed by their code. Counters come either
 * from a managed project service or from a "counters" file under a given path, with a per-counter
 * file as fallback, and are written back to the same "counters" file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Globalization;

using IPSxCore;
using IPSxCore.Expression;

namespace SydaDor
{
    public partial class Project : HierarchicalData, IContext
    {
        /// <summary>
        /// Built lazily and cached in the variables field. The order is: the _variables entries,
        /// then the five fixed document and batch variables, then definition-derived variables,
        /// then custom variables. FindVariable returns the first match, so an earlier entry hides a
        /// later one with the same short name. Setting the field to null, as Refactor does, forces
        /// a full rebuild on the next read.
        /// </summary>
        private List<Variable> Variables
        {
            get
            {
                if (variables == null)
                {
                    variables = new List<Variable>();
                    foreach (var variable in _variables)
                    {
                        variables.Add(variable);
                    }
                    variables.Add(documentCounter);
                    variables.Add(documentIsExported);
                    variables.Add(documentGuid);
                    variables.Add(batchCounter);
                    variables.Add(batchIsExported);
                    // The field itself is passed by ref, so helpers such as AddVariable and
                    // AddZoneVariables, which write to the field directly, add to the same list
                    // that is being built here.
                    GetVariables(ref variables);
                    GetCustomVariables(ref variables);
                }

                return variables;
            }
        }

        /// <summary>
        /// Does nothing when no variable has this name, so a misspelled name is silently ignored.
        /// </summary>
        public void SetVariable(string name, object value)
        {
            var variable = FindVariable(name);
            if (variable != null)
            {
                variable.Value = value;
            }
        }

        /// <summary>
        /// Compares short names case-insensitively with the invariant culture and skips entries
        /// that have no short name. Reading Variables here triggers the lazy build if the cache is
        /// empty.
        /// </summary>
        public Variable FindVariable(string name)
        {
            foreach (var variable in Variables)
            {
                if (variable.ShortName != null && variable.ShortName.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return variable;
                }
            }

            return null;
        }

        public List<Variable> GetVariables()
        {
            return GetVariables(null);
        }

        /// <summary>
        /// Passing external as true leaves out hidden variables. Callers who need every entry must
        /// pass false through one of the longer overloads.
        /// </summary>
        public List<Variable> GetVariables(string type)
        {
            return GetVariables(type, true);
        }

        public List<Variable> GetVariables(string type, bool external)
        {
            return GetVariables(null, type, external);
        }

        public List<Variable> GetVariables(string name, string type, bool external = true)
        {
            return GetVariables(name, type, null, external);
        }

        /// <summary>
        /// A null name, type or category means that filter is not applied. Category and type are
        /// compared case-insensitively, but name is case-sensitive. A function variable also
        /// matches when "Function." is put in front of its short name, so "Function.Sum" finds the
        /// function variable whose short name is "Sum". The result is a new list, so changing it
        /// does not change the cache.
        /// </summary>
        public List<Variable> GetVariables(string name, string type, string category, bool external = true)
        {
            var variables = new List<Variable>();
            foreach (var variable in Variables)
            {
                // When external is false, hidden variables are kept as well.
                if (!external || !variable.IsHidden)
                {
                    if (category == null || category.Equals(variable.Category, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (type == null || type.Equals(variable.Type, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (name == null || name.Equals(variable.ShortName) || (variable.Function != null && name.Equals("Function." + variable.ShortName)))
                            {
                                variables.Add(variable);
                            }
                        }
                    }
                }
            }

            return variables;
        }

        /// <summary>
        /// Adds variables derived from every definition the project holds. Each collection is
        /// checked for null first, so a project with no pages or no batches still builds a list.
        /// </summary>
        private void GetVariables(ref List<Variable> variables)
        {
            variables.Add(new StringVariable("Input.Folder.LastValue", "Input", "VariableInputPath", true));

            if (Operations != null)
            {
                GetVariables(Operations, ref variables);
            }

            if (Pages != null)
            {
                foreach (PageDefinition pageDefinition in Pages)
                {
                    GetVariables(pageDefinition, ref variables);
                }
            }

            if (Documents != null)
            {
                foreach (DocumentDefinition documentDefinition in Documents)
                {
                    // For a document definition displayed as "Invoice", this adds
                    // "Document.Types[Invoice]" and "Document.Counters[Invoice]", followed by that
                    // definition's indexing fields.
                    variables.Add(new StringVariable(String.Format("Document.Types[{0}]", documentDefinition.DisplayName), "Document", "Types", true));
                    variables.Add(new IntegerVariable(String.Format("Document.Counters[{0}]", documentDefinition.DisplayName), "Document", "Counter"));
                    GetVariables(documentDefinition.IndexingType, ref variables, "Document");

                    if (documentDefinition.Operations != null)
                    {
                        GetVariables(documentDefinition.Operations, ref variables);
                    }
                }
            }

            if (Batches != null)
            {
                foreach (BatchDefinition batchDefinition in Batches)
                {
                    variables.Add(new StringVariable(String.Format("Batch.Types[{0}]", batchDefinition.DisplayName), "Batch", "Types", true));
                    variables.Add(new IntegerVariable(String.Format("Batch.Counters[{0}]", batchDefinition.DisplayName), "Batch", "Counter"));
                    GetVariables(batchDefinition.IndexingType, ref variables, "Batch");

                    if (batchDefinition.Operations != null)
                    {
                        GetVariables(batchDefinition.Operations, ref variables);
                    }
                }
            }

            if (OutputTypes != null)
            {
                foreach (OutputType outputType in OutputTypes)
                {
                    // Output types are filed under the category "Types", as page types are, and
                    // not under an "Output" category.
                    variables.Add(new StringVariable(String.Format("Output.Types[{0}]", outputType.DisplayName), "Types", "Types", true));

                    if (outputType.Operations != null)
                    {
                        GetVariables(outputType.Operations, ref variables);
                    }
                }
            }

            // Each project parameter becomes a string variable named "Parameter." plus its display
            // name.
            if (Parameters != null) GetVariables(Parameters, ref variables);

            if (ScriptTypes != null)
            {
                foreach (ScriptType scriptType in ScriptTypes)
                {
                    // Functions are added only from scripts marked as user-validated. GetFunction
                    // returns null for an unrecognized function type, and such functions are
                    // skipped.
                    if (scriptType.IsUserValidated)
                    {
                        foreach (FunctionType functionType in scriptType.Functions)
                        {
                            if (GetFunction(functionType) != null) variables.Add(GetFunction(functionType));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Skips null, and skips any variable whose FullName is already in the cached list, using
        /// an ordinal, case-sensitive comparison. It writes to the field, so it only makes sense
        /// while the Variables getter is building the list.
        /// </summary>
        private void AddVariable(Variable variable)
        {
            if (variable == null || variables.Any(v => v.FullName.Equals(variable.FullName)))
            {
                return;
            }

            variables.Add(variable);
        }

        /// <summary>
        /// A disabled collection adds nothing, and neither does a disabled settings entry inside an
        /// enabled one. Zone variables are produced from zone display names and from the blob names
        /// found in each zone's combined condition.
        /// </summary>
        private void GetVariables(SettingsCollection operations, ref List<Variable> variables)
        {
            if (!operations.IsEnabled) return;

            foreach (Settings settings in operations)
            {
                if (settings.IsEnabled)
                {
                    // Both blank-detection variables are added together, once, even when several
                    // enabled settings are named "ExtractBlank".
                    if (settings.Name.Equals("ExtractBlank"))
                    {
                        if (!variables.Contains(pageIsBlank))
                        {
                            variables.Add(pageIsBlank);
                            variables.Add(imageIsBlank);
                        }
                    }

                    if (settings.Name.Equals("ExtractFingerprint") && !variables.Contains(imageFingerPrint))
                    {
                        variables.Add(imageFingerPrint);
                    }

                    if (settings.Variables != null)
                    {
                        foreach (var v in settings.Variables)
                        {
                            AddVariable(v);
                        }
                    }

                    if (settings.Zones != null)
                    {
                        foreach (Zone zone in settings.Zones)
                        {
                            // Temporary zones get no variables.
                            if (zone.IsTemporary)
                                continue;
                            AddZoneVariables(zone.DisplayName);

                            // Names that the combined condition refers to get the same three zone
                            // variables as the zone itself. Duplicates are removed by
                            // AddZoneVariables.
                            if (zone.CombinedCondition != null)
                            {
                                var blobs = new List<string>();
                                zone.CombinedCondition.GetBlobs(ref blobs);
                                foreach (var blob in blobs)
                                    AddZoneVariables(blob);
                            }
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Does not check for duplicates. Two parameters with the same display name give two
        /// entries, and FindVariable returns the first of them.
        /// </summary>
        private void GetVariables(ProjectParametersCollection parameters, ref List<Variable> variables)
        {
            foreach (ProjectParameter parameter in parameters)
            {
                variables.Add(new StringVariable(String.Format("Parameter.{0}", parameter.DisplayName), "Parameter"));
            }
        }

        /// <summary>
        /// For a zone named "Total", this adds "Image.Total", "Image.Total.LastValue" and
        /// "Image.Total.Confidence", all in the category "Zones". Only the base name is checked for
        /// duplicates, so the three entries are added or skipped together.
        /// </summary>
        private void AddZoneVariables(string name)
        {
            name = "Image." + name;

            if (variables.Any(v => v.FullName == name)) return;

            variables.Add(new StringVariable(name, "Zones"));
            variables.Add(new StringVariable(name + ".LastValue", "Zones", "LastValue", true));
            variables.Add(new IntegerVariable(name + ".Confidence", "Zones", "Confidence Level"));
        }

        /// <summary>
        /// Walks child pages recursively, so nested page definitions contribute their type, fields
        /// and operation variables in the same way as top-level ones.
        /// </summary>
        private void GetVariables(PageDefinition pageDefinition, ref List<Variable> variables)
        {
            variables.Add(new StringVariable(String.Format("Page.Types[{0}]", pageDefinition.DisplayName), "Types", "Types", true));
            GetVariables(pageDefinition.IndexingType, ref variables, "Page");

            if (pageDefinition.Operations != null)
            {
                GetVariables(pageDefinition.Operations, ref variables);
            }

            foreach (PageDefinition chidlPageDefinition in pageDefinition.Pages)
            {
                GetVariables(chidlPageDefinition, ref variables);
            }
        }
        /// <summary>
        /// For an indexing type "Invoice" with a field "Date", this adds "Invoice.Confidence", then
        /// "Invoice.Date" and "Invoice.Date.LastValue". The type argument becomes the category of
        /// the Confidence entry only; field entries always use the category "Fields".
        /// </summary>
        private static void GetVariables(IndexingType indexingType, ref List<Variable> variables, string type)
        {
            variables.Add(new IntegerVariable(indexingType.DisplayName + ".Confidence", type, "Confidence Level"));

            foreach (FieldDescriptor fieldDescriptor in indexingType.Fields)
            {
                // Date, time and date-time fields become DateTimeVariable entries unless the
                // system setting asks for dates as strings. In that case they fall through to the
                // string branch below.
                if (!SystemVariables.DateVariablesAsString && (fieldDescriptor.Type.BaseType == BaseType.Date ||
                    fieldDescriptor.Type.BaseType == BaseType.Time ||
                    fieldDescriptor.Type.BaseType == BaseType.DateTime))
                {
                    variables.Add(new DateTimeVariable(indexingType.DisplayName + "." + fieldDescriptor.DisplayName, "Fields", fieldDescriptor.Description));
                    variables.Add(new DateTimeVariable(indexingType.DisplayName + "." + fieldDescriptor.DisplayName + ".LastValue", "Fields", "LastValue", true));
                    continue;
                }

                variables.Add(new StringVariable(indexingType.DisplayName + "." + fieldDescriptor.DisplayName, "Fields", fieldDescriptor.Description));
                variables.Add(new StringVariable(indexingType.DisplayName + "." + fieldDescriptor.DisplayName + ".LastValue", "Fields", "LastValue", true));
            }
        }

        /// <summary>
        /// Writes one "Variable" element per custom variable. The code attribute is the dictionary
        /// key, and name is the variable's full name. readCustomVariable reads the same attributes
        /// back.
        /// </summary>
        private void writeCustomVariables(XmlWriter xml)
        {
            foreach (var key in CustomVariables.Keys)
            {
                var customVariable = CustomVariables[key];
                xml.WriteStartElement("Variable");
                xml.WriteAttributeString("code", key);
                xml.WriteAttributeString("name", customVariable.FullName);
                string type = "String";
                // The runtime class decides the type attribute. Any class not tested here is
                // written as "String".
                if (customVariable is DateTimeVariable)
                {
                    type = "DateTime";
                }
                else if (customVariable is BooleanVariable)
                {
                    type = "Boolean";
                }
                else if (customVariable is IntegerVariable)
                {
                    type = "Integer";
                }
                xml.WriteAttributeString("type", type);
                xml.WriteAttributeString("category", customVariable.Category);
                xml.WriteAttributeString("description", customVariable.Description);
                xml.WriteEndElement();
            }
        }

        /// <summary>
        /// Rebuilds one custom variable from the attributes of the current element and stores it
        /// under its code. A later element with the same code replaces an earlier one.
        /// </summary>
        private void readCustomVariable(XmlReader xml)
        {
            Variable customVariable = null;
            string key = xml.GetAttribute("code");
            string name = xml.GetAttribute("name");
            string type = xml.GetAttribute("type");
            if (string.IsNullOrEmpty(type))
            {
                type = "String";
            }

            string category = xml.GetAttribute("category");
            if (string.IsNullOrEmpty(category))
            {
                // A missing or empty category defaults to "Invoice".
                category = "Invoice";
            }
            string description = xml.GetAttribute("description");
            // The type attribute is matched case-insensitively. A missing or unknown type produces
            // a StringVariable.
            if (type.Equals("datetime", StringComparison.InvariantCultureIgnoreCase))
            {
                customVariable = new DateTimeVariable(name, category, description);
            }
            else if (type.Equals("boolean", StringComparison.InvariantCultureIgnoreCase))
            {
                customVariable = new BooleanVariable(name, category, description);
            }
            else if (type.Equals("integer", StringComparison.InvariantCultureIgnoreCase))
            {
                customVariable = new IntegerVariable(name, category, description);
            }
            else
            {
                customVariable = new StringVariable(name, category, description);
            }
            CustomVariables[key] = customVariable;
            // Moves the reader past the current element so that the caller's read loop continues
            // with the next node.
            xml.Read();
        }

        /// <summary>
        /// Returns the custom variable whose short name appears anywhere in the expression,
        /// case-insensitively. When several match, the longest name wins. With "Total" and
        /// "TotalTax" both defined, the expression "TotalTax &gt; 0" contains both, and TotalTax is
        /// returned. Returns null for an empty expression, when nothing matches, or when the
        /// project is not an invoice project, because the custom list is then empty.
        /// </summary>
        public Variable FindCustomVariable(string expression)
        {
            Variable expressionVariable = null;
            if (!string.IsNullOrEmpty(expression))
            {
                foreach (var variable in GetCustomVariables())
                {
                    if (expression.IndexOf(variable.ShortName, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {
                        // A strictly longer name replaces the current match. Among names of equal
                        // length, the first one found is kept.
                        if (expressionVariable == null || expressionVariable.ShortName.Length < variable.ShortName.Length)
                        {
                            expressionVariable = variable;
                        }
                    }
                }
            }
            return expressionVariable;
        }

        public StringVariable InvoicePurchaseOrderStatus
        { get => invoicePurchaseOrderStatus; }

        /// <summary>
        /// Returns the non-hidden variables in the "Zones" category, which are the entries created
        /// by AddZoneVariables.
        /// </summary>
        public List<Variable> GetVariablesFromOperations()
        {
            return GetVariables(null, null, "Zones", true);
        }

        /// <summary>
        /// Compares short names with ==, which is case-sensitive. This differs from FindVariable,
        /// which ignores case.
        /// </summary>
        bool contains(List<Variable> variables, Variable variable)
        {
            foreach (Variable V in variables)
            {
                if (V.ShortName == variable.ShortName)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Unlike the cached build, this ignores the enabled flags and adds only the variables each
        /// settings entry declares itself. It removes duplicates by short name and does not look at
        /// zones.
        /// </summary>
        private void GetVariablesCustom(SettingsCollection operations, ref List<Variable> variables)
        {
            foreach (Settings settings in operations)
            {
                if (settings.Variables != null)
                {
                    foreach (var v in settings.Variables)
                    {
                        if (!contains(variables, v))
                        {
                            variables.Add(v);
                        }
                    }
                }
            }
        }
        private void GetVariablesCustom(PageDefinition pageDefinition, ref List<Variable> variables)
        {
            GetVariablesCustom(pageDefinition.Operations, ref variables);

            foreach (PageDefinition chidlPageDefinition in pageDefinition.Pages)
            {
                GetVariablesCustom(chidlPageDefinition, ref variables);
            }
        }

        /// <summary>
        /// Builds a fresh list on every call without touching the cache. It iterates the project,
        /// page, batch, document and output collections without null checks.
        /// </summary>
        public List<Variable> GetVariablesCustom()
        {
            List<Variable> variables = new List<Variable>();
            GetVariablesCustom(Operations, ref variables);

            foreach (PageDefinition pageDefinition in Pages)
            {
                GetVariablesCustom(pageDefinition, ref variables);
            }

            foreach (BatchDefinition batchDefinition in Batches)
            {
                GetVariablesCustom(batchDefinition.Operations, ref variables);
            }

            foreach (DocumentDefinition documentDefinition in Documents)
            {
                GetVariablesCustom(documentDefinition.Operations, ref variables);
            }

            foreach (OutputType outputType in OutputTypes)
            {
                GetVariablesCustom(outputType.Operations, ref variables);
            }
            return variables;
        }

        /// <summary>
        /// Casts to FunctionType and uses the same type mapping as the cached build. It returns a
        /// new variable object on each call.
        /// </summary>
        public Variable GetFunction(Function function)
        {
            return GetFunction((FunctionType)function);
        }

        /// <summary>
        /// Turns a script function into a variable in the category "Functions" that carries the
        /// FunctionType, which lets GetVariables match it by its "Function." name. Types are
        /// matched case-insensitively. Any type other than boolean, integer, string or datetime
        /// gives null.
        /// </summary>
        private static Variable GetFunction(FunctionType functionType)
        {
            if (functionType == null)
            {
                return null;
            }
            else if (functionType.Type.Equals("boolean", StringComparison.InvariantCultureIgnoreCase))
            {
                return new BooleanVariable(functionType.Name, "Functions", null, functionType);
            }
            else if (functionType.Type.Equals("integer", StringComparison.InvariantCultureIgnoreCase))
            {
                return new IntegerVariable(functionType.Name, "Functions", null, functionType);
            }
            else if (functionType.Type.Equals("string", StringComparison.InvariantCultureIgnoreCase))
            {
                return new StringVariable(functionType.Name, "Functions", null, functionType);
            }
            else if (functionType.Type.Equals("datetime", StringComparison.InvariantCultureIgnoreCase))
            {
                return new DateTimeVariable(functionType.Name, "Functions", null, functionType);
            }
            return null;
        }
        /// <summary>
        /// Keeps the first zone seen for each display name, so the order in which GetZones visits
        /// the definitions decides which zone object is returned. Unlike variable building, this
        /// includes temporary zones and settings that are disabled.
        /// </summary>
        private void GetZonesFromOperations(ref List<Zone> zones, SettingsCollection operations)
        {
            if (operations == null) return;
            foreach (Settings settings in operations)
            {
                if (settings.Zones != null)
                {
                    foreach (var zone in settings.Zones)
                    {
                        // Compares display names with !=, which is case-sensitive.
                        if (zones.All(z => z.DisplayName != zone.DisplayName))
                        {
                            zones.Add(zone);
                        }
                    }
                }
            }
        }

        private void GetZonesFromPageDefinition(ref List<Zone> zones, PageDefinition pageDefinition)
        {
            GetZonesFromOperations(ref zones, pageDefinition.Operations);

            foreach (PageDefinition chidlPageDefinition in pageDefinition.Pages)
            {
                GetZonesFromPageDefinition(ref zones, chidlPageDefinition);
            }
        }

        /// <summary>
        /// Collects zones in the order project operations, pages with their children, batches,
        /// documents, outputs. Refactor depends on this list to copy reference counts onto zones.
        /// </summary>
        public IList GetZones()
        {
            List<Zone> zones = new List<Zone>();

            GetZonesFromOperations(ref zones, Operations);

            foreach (PageDefinition pageDefinition in Pages)
            {
                GetZonesFromPageDefinition(ref zones, pageDefinition);
            }

            foreach (BatchDefinition batchDefinition in Batches)
            {
                GetZonesFromOperations(ref zones, batchDefinition.Operations);
            }

            foreach (DocumentDefinition documentDefinition in Documents)
            {
                GetZonesFromOperations(ref zones, documentDefinition.Operations);
            }

            foreach (OutputType outputType in OutputTypes)
            {
                GetZonesFromOperations(ref zones, outputType.Operations);
            }
            return zones;
        }

        private List<Variable> GetCustomVariables()
        {
            List<Variable> variables = new List<Variable>();
            GetCustomVariables(ref variables);

            return variables;
        }

        /// <summary>
        /// Adds nothing unless the project is an invoice project. Otherwise it appends every custom
        /// variable and then the purchase-order status variable.
        /// </summary>
        private void GetCustomVariables(ref List<Variable> variables)
        {
            if (!Invoice)
                return;

            foreach (var customVariable in CustomVariables.Values)
            {
                variables.Add(customVariable);
            }
            variables.Add(invoicePurchaseOrderStatus);
        }

        public void Refactor()
        {
            Refactor(null, null);
        }
        /// <summary>
        /// Returns at once when the design-time refactor switch is on and the code is running in
        /// the designer. Otherwise it clears and rebuilds the variable cache, sets every reference
        /// count to zero, passes the rename to every definition, and finally copies the counts onto
        /// zones.
        /// </summary>
        public void Refactor(string oldValue, string newValue)
        {
            if (SystemVariables.DisableRefactorInDesign && GlobalContext.InDesign)
            {
                return;
            }
            // Clearing the cache first makes the next loop rebuild the list from the current
            // definitions. Variables that were added or removed since the last build are picked up
            // this way.
            variables = null;

            // Counts start at zero so that the definition refactors below begin from a clean count
            // rather than adding to the previous pass.
            foreach (Variable variable in Variables)
            {
                variable.ReferenceCount = 0;
            }

            // Passing null for both values, as the parameterless overload does, sends null to
            // every definition's Refactor.
            foreach (Settings settings in Operations)
            {
                settings.Refactor(oldValue, newValue);
            }

            foreach (PageDefinition pageDefinition in Pages)
            {
                pageDefinition.Refactor(oldValue, newValue);
            }

            foreach (BatchDefinition batchDefinition in Batches)
            {
                batchDefinition.Refactor(oldValue, newValue);
            }

            foreach (DocumentDefinition documentDefinition in Documents)
            {
                documentDefinition.Refactor(oldValue, newValue);
            }

            foreach (OutputType outputType in OutputTypes)
            {
                outputType.Refactor(oldValue, newValue);
            }

            foreach (var inputType in InputTypes)
            {
                if (inputType.Settings != null)
                {
                    inputType.Settings.Refactor(oldValue, newValue);
                }
            }

            // This runs after every definition has been refactored, so each zone gets the count of
            // its "Image." variable as it stands at the end of the pass. A zone with no such
            // variable keeps its previous ReferenceCount.
            IList zones = GetZones();
            foreach (Zone zone in zones)
            {
                Variable zoneVariable = FindVariable("Image." + zone.DisplayName);
                if (zoneVariable != null)
                {
                    zone.ReferenceCount = zoneVariable.ReferenceCount;
                }
                zone.EvaluateCombinedCondition();
            }
        }

        private void ReadStatsCounters()
        {
            StatsBatchsCounter = ReadCounter("statsBatchsCounter");
            StatsDocumentsCounter = ReadCounter("statsDocumentsCounter");
        }

        /// <summary>
        /// Reads the statistics counters, then the stored value of every SetCounter operation in
        /// the project, the pages (recursively), the documents, the batches and the outputs.
        /// </summary>
        public void ReadSettingsCounter()
        {
            ReadStatsCounters();
            ReadSettingsCounter(Operations);
            ReadPagesCounters(Pages);
            foreach (DocumentDefinition documentDefinition in Documents)
            {
                ReadSettingsCounter(documentDefinition.Operations);
            }
            foreach (BatchDefinition batchDefinition in Batches)
            {
                ReadSettingsCounter(batchDefinition.Operations);
            }
            foreach (OutputType outputType in OutputTypes)
            {
                ReadSettingsCounter(outputType.Operations);
            }
        }

        /// <summary>
        /// A null collection is ignored. Only SetCounterSettings entries are updated, and each one
        /// is read under the key "SetCounter." plus its Guid.
        /// </summary>
        private void ReadSettingsCounter(SettingsCollection settings)
        {
            if (settings == null)
            {
                return;
            }
            foreach (Settings setting in settings)
            {
                if (setting is DraneTia.SetCounterSettings)
                {
                    string date;
                    DraneTia.SetCounterSettings conditionalSetSettings = setting as DraneTia.SetCounterSettings;
                    int value = ReadCounter("SetCounter." + setting.Guid, out date);
                    if (!string.IsNullOrEmpty(date))
                    {
                        // When a date is stored and the reset mode is 1 or 3, the stored value is
                        // taken only if the stamp cannot be parsed or the stored date is on or
                        // after the stamp's date. Otherwise the settings keep their own stamp and
                        // value.
                        if (conditionalSetSettings.Reset == 1 || conditionalSetSettings.Reset == 3)
                        {
                            DateTime settingsDate;
                            // If the stamp does not parse, settingsDate stays at
                            // DateTime.MinValue, so the comparison below also succeeds and assigns
                            // the same date and value again.
                            if (!DateTime.TryParseExact(conditionalSetSettings.Stamp, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out settingsDate))
                            {
                                conditionalSetSettings.Stamp = date;
                                conditionalSetSettings.Value = value;
                            }
                            DateTime counterDate;
                            // ReadCounter formats the date with the invariant "d" pattern, which
                            // is MM/dd/yyyy, so a date it returned parses here.
                            if (DateTime.TryParseExact(date, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out counterDate))
                            {
                                if (counterDate.Date >= settingsDate.Date)
                                {
                                    conditionalSetSettings.Stamp = date;
                                    conditionalSetSettings.Value = value;
                                }
                            }
                            continue;
                        }
                    }
                    // When no date is stored, or the reset mode is not 1 or 3, the stored value is
                    // applied unconditionally.
                    conditionalSetSettings.Value = value;
                }
            }
        }

        private void ReadPagesCounters(PageDefinitionCollection pages)
        {
            if (pages == null)
            {
                return;
            }

            foreach (PageDefinition page in pages)
            {
                ReadSettingsCounter(page.Operations);
                ReadPagesCounters(page.Pages);
            }
        }

        /// <summary>
        /// Discards the date. It is used for counters that have no date, such as the statistics
        /// counters.
        /// </summary>
        private int ReadCounter(string type, IndexingType indexingType = null)
        {
            string date;
            return ReadCounter(type, out date, indexingType);
        }

        /// <summary>
        /// Uses the managed project service when a managed project is present. Otherwise it reads
        /// from the project's Path. The call is timed through Log.
        /// </summary>
        private int ReadCounter(string type, out string date, IndexingType indexingType = null)
        {
            Timer timer = Log.Start("ReadCounter");

            // Both branches receive the same type and indexing type, so the key naming must agree
            // between the service and the file layout.
            int counter = ManagedProjectServiceFacade.ManagedProject == null ? ReadCounter(Path, type, out date, indexingType) : ManagedProjectServiceFacade.ReadCounter(type, out date, indexingType);

            Log.Stop(timer);
            return counter;
        }

        public static int ReadCounter(string path, string type, IndexingType indexingType = null)
        {
            string date;
            return ReadCounter(path, type, out date, indexingType);
        }

        /// <summary>
        /// Never returns a negative number: a missing, unreadable or negative counter comes back as
        /// 0. dateTime stays empty unless the key starts with "SetCounter" and a date parses. All
        /// file errors are swallowed.
        /// </summary>
        public static int ReadCounter(string path, string type, out string dateTime, IndexingType indexingType = null)
        {
            dateTime = string.Empty;

            // For type "statsBatchsCounter", the section is "statsBatchsCounter.counter". With an
            // indexing type displayed as "Invoice", it is "statsBatchsCounter.Invoice.counter".
            string name = indexingType == null ? type + ".counter" : type + "." + indexingType.DisplayName + ".counter";
            int counter = -1;
            try
            {
                int bufferSize = 32;
                char[] buffer = new char[bufferSize];
                // At most 32 characters are read into the buffer, and only the returned length is
                // turned into a string.
                int length = FileIO.GetPrivateProfileCharBuffer(name, "counter", "", buffer, bufferSize, System.IO.Path.Combine(path, "counters"));
                string value = new string(buffer, 0, length);
                // An empty value leaves counter at -1. A value that does not parse also forces -1,
                // because TryParse sets counter to 0 on failure. Either way the file fallback
                // below is tried.
                if (!string.IsNullOrEmpty(value) && !int.TryParse(value, out counter))
                {
                    counter = -1;
                }
                // Only SetCounter sections carry a date. It is parsed with the current culture and
                // re-emitted in invariant short-date form so that ReadSettingsCounter can parse it
                // exactly.
                if (name.StartsWith("SetCounter"))
                {
                    buffer = new char[bufferSize];
                    length = FileIO.GetPrivateProfileCharBuffer(name, "date", "", buffer, bufferSize, System.IO.Path.Combine(path, "counters"));
                    value = new string(buffer, 0, length);
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            DateTime dateValue;
                            if (!DateTime.TryParse(value, out dateValue))
                            {
                                dateTime = "";
                            }
                            else
                            {
                                dateTime = dateValue.ToString("d", CultureInfo.InvariantCulture);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Fallback: reads a file named after the section, directly under the path.
            if (counter < 0)
            {
                try
                {
                    counter = FileIO.ReadInteger(System.IO.Path.Combine(path, name));
                }
                catch (Exception)
                {
                }
            }

            // Clamping to zero also turns a stored negative value into 0.
            if (counter < 0)
            {
                counter = 0;
            }

            return counter;
        }

        /// <summary>
        /// name is used as the section name exactly as given. Because ReadCounter appends
        /// ".counter" to the type, callers must pass that full section name for the value to be
        /// read back. Errors are swallowed, so a failed write leaves no trace.
        /// </summary>
        public static void WriteCounter(string path, string name, int counter, string date = "")
        {
            try
            {
                FileIO.WritePrivateProfileString(name, "counter", counter.ToString(), System.IO.Path.Combine(path, "counters"));
                // An empty date leaves any date already stored for this section unchanged.
                if (!string.IsNullOrEmpty(date))
                {
                    FileIO.WritePrivateProfileString(name, "date", date, System.IO.Path.Combine(path, "counters"));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
