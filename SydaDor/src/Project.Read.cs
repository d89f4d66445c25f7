/*
 * Loads a project from an XML reader. It first fixes the file path and display name, then reads
 * the root Project element's attributes with a version check, and walks its child elements,
 * handing each known section to the matching collection's reader. After that walk it fills in
 * default input types, output formats and destinations and reconciles them with the globally known
 * ones. It then migrates older versions step by step, makes sure a standard set of parameters
 * exists, copies parameter values into SystemVariables and deletes sample files that no image
 * references. When isReadingRefences is false, only the header attributes, Images and Description
 * are read, and the method returns before any of that post-processing. SetIndexingTypes registers
 * batch and document indexing types, and TakeFootprint stores hashes of two serialized forms.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using DraneTia;
using IPSxCore;
using SydaDor;
using IdrsLanguage;
using WPFLocalizeExtension.Engine;

using Language = IdrsLanguage.Language;

namespace SydaDor
{
    public partial class Project : HierarchicalData, IContext, INotifyPropertyChanged
    {
        /// <summary>
        /// Expects a reader positioned on or before the Project element. It throws
        /// InvalidProjectVersionException when the version attribute is missing or greater than 7;
        /// a non-numeric version makes int.Parse throw. With isReadingRefences false, the culture
        /// attribute is ignored and only Images and Description are taken from the body.
        /// </summary>
        public void Read(XmlReader xml, bool isReadingRefences = true)
        {
            // Starts as true and is overwritten from the "safe" attribute once a Project element
            // is found, so it stays true only when the root is not a Project element.
            Project.Safe = true;

            if (string.IsNullOrEmpty(FilePath))
            {
                try
                {
                    var u = new Uri(xml.BaseURI);

                    FilePath = u.LocalPath;

                    if (DisplayName == null)
                    {
                        DisplayName = SystemVariables.GetProjectName(FilePath);
                    }
                }
                catch (Exception ex)
                {
                    Log.TraceException(ex);
                }
            }
            else if (DisplayName == null)
            {
                DisplayName = SystemVariables.GetProjectName(FilePath);
            }

            // Published even when DisplayName is still null, and before invalid file name
            // characters are stripped from it at the end of the method.
            SystemVariables.ProjectName = DisplayName;

            // These three locals hold attribute values that are used only by the version 6
            // migration below, where they seed the ShowLogs, summary and JpegQuality parameters.
            bool showLogs = false;

            bool showSummary = false;

            // Stays -1 when the attribute is absent or unparsable, and then becomes the string
            // "-1" when JpegQuality is added during migration.
            int jpegQuality = -1;

            // New instances replace any earlier contents, so reading a second file into the same
            // object does not mix options, counters, formats or destinations from both.
            Options = new Dictionary<string, string>();

            batchCounters = new Dictionary<string, int>();

            documentCounters = new Dictionary<string, int>();

            OutputFormats = new ObservableCollection<OutputFormat>();

            OutputDestinations =
                new ObservableCollection<OutputDestination>();

            // Read the XML header
            if (xml.NodeType != XmlNodeType.Element)
            {
                // MoveToContent skips the XML declaration, whitespace and comments to reach the
                // first content node.
                xml.MoveToContent();
            }

            // The root name is compared case-insensitively, so "project" is also accepted; any
            // other root skips straight to the final Read and post-processing.
            if (xml.NodeType == XmlNodeType.Element && string.Compare(xml.Name, "Project", true) == 0)
            {
                string input = null;

                // Cleared here so that only InputType elements from this file, or the defaults
                // added after the loop, end up in the collection.
                InputTypes.Clear();

                string s = xml.GetAttribute("safe");

                // Any non-empty value makes the project safe; the attribute's value itself is not
                // parsed.
                Project.Safe = !string.IsNullOrEmpty(s);

                s = xml.GetAttribute("version");

                // A missing version attribute sets Version to 0 and aborts the load; the message
                // ends with the highest accepted version, 7.
                if (s == null)
                {
                    Version = 0; // not set

                    throw new InvalidProjectVersionException(LocalizeDictionary.GetString("OpenProjectError")
                        + LocalizeDictionary.GetString("ActivityStatusUnSet")
                        + LocalizeDictionary.GetString("OpenProjectExpected")
                        + 7 + ".");
                }

                // This parse sits outside any try, so a non-numeric version propagates as a
                // FormatException.
                int version = int.Parse(s);

                // Only versions above 7 are rejected here; older versions load and are migrated
                // upward further down.
                if (version > 7)
                {
                    Version = 0; // version unrecognized

                    throw new InvalidProjectVersionException(LocalizeDictionary.GetString("OpenProjectError")
                        + version + LocalizeDictionary.GetString("OpenProjectExpected")
                        + 7 + ".");
                }

                Version = version;

                // Copied to ZoneCollection before any child section is read.
                ZoneCollection.Version = Version;

                // A single try covers all these attributes, so the first parse failure is logged
                // and every attribute after it is left unset; for example, a malformed createdon
                // leaves modifiedby, modifiedon and the speedometer and stats values untouched.
                try
                {
                    s = xml.GetAttribute("guid");

                    if (!string.IsNullOrEmpty(s))
                    {
                        Guid = new Guid(s);
                    }

                    if (isReadingRefences)
                    {
                        s = xml.GetAttribute("culture");

                        if (s != null)
                        {
                            // When IRISmart() is true, the file's culture code is replaced by the
                            // current user's culture name. A culture is applied only when the
                            // lookup finds one.
                            var culture = SystemVariables.IRISmart() ? FindByCode(SystemVariables.UserCulture.Name) : FindByCode(s);

                            if (culture != null)
                            {
                                Culture = culture;
                            }
                        }
                    }

                    s = xml.GetAttribute("createdby");

                    if (!string.IsNullOrEmpty(s))
                    {
                        CreationUser = s;
                    }

                    s = xml.GetAttribute("createdon");

                    if (!string.IsNullOrEmpty(s))
                    {
                        // DateTime.Parse uses the current thread culture, so the stored text must
                        // match that culture's date format.
                        CreationDateTime = DateTime.Parse(s);
                    }

                    s = xml.GetAttribute("modifiedby");

                    if (!string.IsNullOrEmpty(s))
                    {
                        ModificationUser = s;
                    }

                    s = xml.GetAttribute("modifiedon");

                    if (!string.IsNullOrEmpty(s))
                    {
                        ModificationDateTime = DateTime.Parse(s);
                    }

                    s = xml.GetAttribute("speedometerLocation");

                    if (!string.IsNullOrEmpty(s))
                    {
                        SpeedometerLocation = short.Parse(s);
                    }

                    s = xml.GetAttribute("speedometerSize");

                    if (!string.IsNullOrEmpty(s))
                    {
                        SpeedometerSize = short.Parse(s);
                    }

                    s = xml.GetAttribute("showSpeedometer");

                    if (!string.IsNullOrEmpty(s))
                    {
                        ShowSpeedometer = bool.Parse(s);
                    }

                    s = xml.GetAttribute("showDetails");

                    if (!string.IsNullOrEmpty(s))
                    {
                        ShowDetails = bool.Parse(s);
                    }

                    s = xml.GetAttribute("batchsCounterStats");

                    // A value of 0 is treated the same as an absent attribute and leaves
                    // StatsBatchsCounter unchanged.
                    if (!string.IsNullOrEmpty(s) && int.Parse(s) != 0)
                    {
                        StatsBatchsCounter = int.Parse(s);
                    }

                    s = xml.GetAttribute("documentsCounterStats");

                    if (!string.IsNullOrEmpty(s) && int.Parse(s) != 0)
                    {
                        StatsDocumentsCounter = int.Parse(s);
                    }
                }
                catch (Exception ex)
                {
                    Log.TraceException(ex);
                }

                // These flags use TryParse outside the try block, so an unparsable value is
                // skipped and leaves the current property value in place without affecting the
                // other flags.
                bool b;

                s = xml.GetAttribute("wizardBased");

                if (s != null)
                {
                    if (bool.TryParse(s, out b))
                    {
                        WizardBased = b;
                    }
                }

                s = xml.GetAttribute("autoLearning");

                if (s != null)
                {
                    if (bool.TryParse(s, out b))
                    {
                        AutoLearning = b;
                    }
                }

                s = xml.GetAttribute("invoice");

                if (s != null)
                {
                    if (bool.TryParse(s, out b))
                    {
                        Invoice = b;
                    }
                }

                s = xml.GetAttribute("deleteBatch");

                if (s != null)
                {
                    if (bool.TryParse(s, out b))
                    {
                        // Assigns the backing field directly, so no logic in a property setter
                        // runs for this flag.
                        _deleteBatchOnExport = b;
                    }
                }

                s = xml.GetAttribute("resetdocumentcounter");

                if (s != null)
                {
                    if (bool.TryParse(s, out b))
                    {
                        IsResetDocumentCounterOnNewBatch = b;
                    }
                }

                s = xml.GetAttribute("startscanatcreation");

                if (s != null)
                {
                    if (bool.TryParse(s, out b))
                    {
                        IsStartScanAtCreationEnabled = b;
                    }
                }

                s = xml.GetAttribute("showLogs");

                if (s != null)
                {
                    if (bool.TryParse(s, out b))
                    {
                        showLogs = b;
                    }
                }

                s = xml.GetAttribute("showSummary");

                if (s != null)
                {
                    if (bool.TryParse(s, out b))
                    {
                        showSummary = b;
                    }
                }

                s = xml.GetAttribute("jpegQuality");

                if (s != null)
                {
                    if (int.TryParse(s, out var quality))
                    {
                        jpegQuality = quality;
                    }
                }

                // Only null is rejected here, so an empty icon attribute still overwrites
                // IconString, unlike input, format and destination, which require a non-empty
                // value.
                var icon = xml.GetAttribute("icon");

                if (icon != null)
                {
                    IconString = icon;
                }

                // The input, format and destination names are resolved only after the loop, once
                // the InputType, Format and Destination elements have been collected.
                s = xml.GetAttribute("input");

                if (!string.IsNullOrEmpty(s))
                {
                    input = s;
                }

                string format = null;

                s = xml.GetAttribute("format");

                if (!string.IsNullOrEmpty(s))
                {
                    format = s;
                }

                string destination = null;

                s = xml.GetAttribute("destination");

                if (!string.IsNullOrEmpty(s))
                {
                    destination = s;
                }

                // The Project element's depth; both body loops keep running while the reader is
                // inside it.
                int d = xml.Depth;

                // Reference reading: the body is scanned only until both Images and Description
                // have been taken once or the element ends. The return skips the final Read,
                // SetIndexingTypes and all parameter and sample-file handling.
                if (!isReadingRefences)
                {
                    xml.Read();

                    bool filled = false;

                    bool filledDescription = false;

                    while (xml.Depth > d && (!filledDescription || !filled))
                    {
                        if (!filled && xml.NodeType == XmlNodeType.Element
                                && string.Compare(xml.Name, "Images", true) == 0)
                        {
                            Images.Read(xml);

                            filled = true;
                        }
                        else if (!filledDescription && xml.NodeType == XmlNodeType.Element
                                && string.Compare(xml.Name, "Description", true) == 0)
                        {
                            Description = xml.ReadElementContentAsString();

                            filledDescription = true;
                        }

                        xml.Read();
                    }

                    return;
                }

                // Steps from the Project start tag to its first child node.
                xml.Read();

                // Every branch has to move the reader forward or this loop never ends. Names are
                // matched at any depth below Project, not only on direct children, so a section
                // reader that does not consume its subtree leaves those children to be matched
                // here.
                while (xml.Depth > d)
                {
                    if (xml.NodeType == XmlNodeType.Element && string.Equals(xml.Name, "Option", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Options are keyed by attribute, and a repeated key keeps the last value.
                        // An Option with no key is skipped along with its whole content.
                        var key = xml.GetAttribute("key");

                        if (!string.IsNullOrEmpty(key))
                        {
                            Options[key] = xml.ReadElementContentAsString();
                        }
                        else
                        {
                            xml.Skip();
                        }
                    }
                    else if (xml.NodeType == XmlNodeType.Element
                            && string.Equals(xml.Name, "Description", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Description = xml.ReadElementContentAsString();
                    }
                    else if (xml.NodeType == XmlNodeType.Element && string.Equals(xml.Name, "ExportTemp", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // ExportTemp in 7.1 forward
                        xml.Read();
                    }
                    else if (xml.NodeType == XmlNodeType.Element && string.Equals(xml.Name, "Operations", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // After reading, the operation stack must begin with an
                        // OperationStackSettings entry. If it does not, an "ImageProcessing"
                        // plugin is added and moved to the front, and the first entry is then
                        // always forced to be frozen, enabled and given a fresh BooleanExpression
                        // as its condition.
                        Operations.Read(xml);
                        // An empty section leaves the reader on it; moving past it keeps the loop
                        // from reading it again.
                        if (xml.IsEmptyElement)
                            xml.Read();

                        if (Operations.Children.Count == 0 || !(Operations.Children[0] is OperationStackSettings))
                        {
                            // Add the default Image Operations.
                            var settings = Operations.AddPlugin("ImageProcessing");
                            if (settings != null)
                            {
                                // Frozen and enabled so that the default image step is present in
                                // every project and cannot be switched off.
                                settings.Parent = Operations;
                                settings.IsDisabled = false;
                                settings.IsFrozen = true;
                            }

                            // This operation is supposed to run first all the time.
                            Operations.Children.Remove(settings);
                            // Removing and then inserting places the entry at index 0 wherever
                            // AddPlugin put it.
                            Operations.Children.Insert(0, settings);
                        }
                        (Operations.Children[0] as Settings).IsFrozen = true;
                        (Operations.Children[0] as Settings).IsDisabled = false;
                        (Operations.Children[0] as Settings).Condition = new IPSxCore.Expression.BooleanExpression();
                    }
                    else if (xml.NodeType == XmlNodeType.Element
                        && string.Equals(xml.Name, "Parameters", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Parameters read here are later supplemented with defaults for any names
                        // the file lacks.
                        Parameters.Read(xml);
                    }
                    else if (xml.NodeType == XmlNodeType.Element && SystemVariables.ShowPages
                        && (string.Equals(xml.Name, "PageDefinitions", StringComparison.InvariantCultureIgnoreCase)
                        || string.Equals(xml.Name, "PageTypes", StringComparison.InvariantCultureIgnoreCase)
                        || string.Equals(xml.Name, "Pages", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // Page sections are read only when SystemVariables.ShowPages is true;
                        // otherwise the last branch steps through them node by node.
                        Pages.Read(xml);
                        if (xml.IsEmptyElement)
                            xml.Read();
                    }
                    else if (xml.NodeType == XmlNodeType.Element
                        && (string.Equals(xml.Name, "DocumentDefinitions", StringComparison.InvariantCultureIgnoreCase)
                        || string.Equals(xml.Name, "DocumentTypes", StringComparison.InvariantCultureIgnoreCase)
                        || string.Equals(xml.Name, "Documents", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // Three element names are accepted for document definitions and two for
                        // batch definitions, so either naming in a file loads the same collection.
                        Documents.Read(xml);
                    }
                    else if (xml.NodeType == XmlNodeType.Element
                        && (string.Equals(xml.Name, "BatchDefinitions", StringComparison.InvariantCultureIgnoreCase)
                        || string.Equals(xml.Name, "BatchTypes", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        Batches.Read(xml);
                    }
                    else if (xml.NodeType == XmlNodeType.Element && string.Equals(xml.Name, "InputType", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // InputType v8.3 forward
                        new InputType(xml, InputTypes);
                        // The InputType constructor receives the InputTypes collection; the
                        // constructed object is not stored here.
                        if (xml.IsEmptyElement)
                            xml.Read();
                    }
                    else if (xml.NodeType == XmlNodeType.Element && string.Equals(xml.Name, "OutputTypes", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // OutputTypes v8.3 forward
                        OutputTypes.Read(xml);
                    }
                    else if (xml.NodeType == XmlNodeType.Element && string.Equals(xml.Name, "ScriptTypes", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ScriptTypes.Read(xml);
                    }
                    else if (xml.NodeType == XmlNodeType.Element && string.Equals(xml.Name, "DataSourceTypes", StringComparison.InvariantCultureIgnoreCase))
                    {
                        DataSourceTypes.Read(xml);
                    }
                    else if (xml.NodeType == XmlNodeType.Element && string.Equals(xml.Name, "Images", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Images.Read(xml);
                    }
                    else if (xml.NodeType == XmlNodeType.Element && string.Equals(xml.Name, "Format", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // OutputFormat v8.3 forward.
                        OutputFormats.Add(new OutputFormat(xml));
                    }
                    else if (xml.NodeType == XmlNodeType.Element && string.Equals(xml.Name, "Destination", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // OutputDestination v8.3 forward.
                        OutputDestinations.Add(new OutputDestination(xml));
                    }
                    else if (xml.NodeType == XmlNodeType.Element && string.Equals(xml.Name, "Activities", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Each Activities element replaces the whole collection, so only the last
                        // one in the file is kept.
                        Activities = new ActivityCollection(xml);
                    }
                    else if (xml.NodeType == XmlNodeType.Element && string.Equals(xml.Name, "Variable", StringComparison.InvariantCultureIgnoreCase))
                    {
                        readCustomVariable(xml);
                    }
                    else if (xml.NodeType == XmlNodeType.Element && string.Equals(xml.Name, "Zone", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The shared temporary zone is replaced by each Zone element, so the last
                        // one wins. Its OCR language is reset to the default because a template
                        // carries no culture.
                        Zone.Temporary = new Zone(xml) { IsTemporary = true };

                        // In case of template, there is no culture
                        Zone.Temporary.OcrSettings.PrimaryLanguage = OcrSettings.DefaultLanguage;
                    }
                    else if (xml.NodeType == XmlNodeType.Element
                        && string.Equals(xml.Name, "ImageOperations", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ImageOperations.Read(xml);
                    }
                    else if (xml.Depth > d)
                    {
                        // Fallback for text, whitespace, end tags and unknown elements, so that
                        // the loop always advances.
                        xml.Read();
                    }
                }

                // When the file declared no InputType, the global "Folders" type is used if one is
                // registered. Otherwise the default set is used, and the first entry becomes the
                // current input type.
                if (InputTypes.Count < 1)
                {
                    if (SydaDor.InputType.AllInputTypes != null &&
                        SydaDor.InputType.AllInputTypes.Count > 0)
                    {
                        if (SydaDor.InputType.AllInputTypes.Any(i => i.Name.Equals("Folders")))
                        {
                            InputTypes.Add(SydaDor.InputType.AllInputTypes.FirstOrDefault(i =>
                                       i.Name.Equals("Folders")));
                        }
                        else
                        {
                            foreach (var t in InputType.GetDefaultInputTypes())
                            {
                                InputTypes.Add(t);
                            }
                        }
                    }
                    else
                    {
                        foreach (var t in InputType.GetDefaultInputTypes())
                        {
                            InputTypes.Add(t);
                        }
                    }

                    this.InputType = InputTypes.First();
                }

                // When the file declared no Format elements, every globally known format is
                // offered.
                if (OutputFormats.Count < 1)
                {
                    foreach (var format1 in OutputFormat.AllFormats)
                    {
                        OutputFormats.Add(format1);
                    }
                }
                // Keeps only the formats whose Id exists in OutputFormat.AllFormats and refreshes
                // each one from it; the index advances only when a format is kept. For example,
                // [A, X, B] with known {A, B}: A is kept, X is removed, and B slides to index 1
                // and is kept. The format whose Id equals the format attribute becomes selected;
                // if none matches, OutputFormat is left as it was.
                int i1 = 0;

                while (i1 < OutputFormats.Count)
                {
                    bool isGood = false;

                    foreach (var f in OutputFormat.AllFormats)
                    {
                        if (f.Id == OutputFormats[i1].Id)
                        {
                            OutputFormats[i1].Update(f);

                            isGood = true;

                            break;
                        }
                    }

                    if (isGood)
                    {
                        if (OutputFormats[i1].Id == format)
                        {
                            this.OutputFormat = OutputFormats[i1];
                        }

                        i1++;
                    }
                    else
                    {
                        OutputFormats.RemoveAt(i1);
                    }
                }

                // Destinations default to all known ones. The destination attribute may name one
                // by Id, by Name, or as Name + "-" + DisplayName (a destination named "A" with
                // display name "B" matches "A-B"), and the first match wins.
                if (OutputDestinations.Count < 1)
                {
                    foreach (var d1 in OutputDestination.AllDestinations)
                    {
                        OutputDestinations.Add(d1);
                    }
                }

                foreach (var d1 in OutputDestinations)
                {
                    if (destination == d1.Id || destination == d1.Name || destination == d1.Name + "-" + d1.DisplayName)
                    {
                        this.OutputDestination = d1;

                        break;
                    }
                }

                // Without an input attribute the project falls back to the "Folders" input type.
                if (string.IsNullOrEmpty(input))
                {
                    input = "Folders";
                }

                // Matching is by exact, case-sensitive name. When several match, the first flagged
                // IsDefault is chosen; otherwise the first match is used, but only if InputType is
                // still null after the default-filling step above. When nothing matches, InputType
                // keeps its earlier value.
                var inputTypes = new List<InputType>();

                foreach (var i in InputTypes)
                {
                    if (i.Name.Equals(input))
                    {
                        inputTypes.Add(i);
                    }
                }

                if (inputTypes.Count > 1)
                {
                    foreach (var i in inputTypes)
                    {
                        if (i.IsDefault)
                        {
                            this.InputType = i;

                            break;
                        }
                    }

                    if (this.InputType == null)
                    {
                        this.InputType = inputTypes[0];
                    }
                }
                else if (inputTypes.Count == 1)
                {
                    this.InputType = inputTypes[0];
                }
            }

            // Moves past the node where the body loop stopped, normally the Project end tag.
            xml.Read();

            // Indexing types are registered after every section has been read, since they come
            // from the loaded batch and document definitions.
            SetIndexingTypes();

            // Scripts are validated only when they are not already validated, a managed project
            // exists, and ScriptResponse accepts its Id.
            if (!Current.ScriptsValidated())
            {
                var managedProject = ManagedProjectServiceFacade.ManagedProject;

                if (managedProject != null)
                {
                    if (Current.ScriptResponse(managedProject.Id.ToString()))
                    {
                        Current.ValidateScripts();
                    }
                }
            }

            Refactor();

            // Both the user and project OCR languages are set from the same primary language.
            IPSxCore.OcrSettings.UserLanguage = Language.PrimaryLanguage;

            IPSxCore.OcrSettings.ProjectLanguage = Language.PrimaryLanguage;

            // The Samples folder under _path is created if missing, because the migrations and the
            // image cleanup below both work in it.
            var samplesDir = System.IO.Path.Combine(_path, "Samples");

            if (!Directory.Exists(samplesDir))
            {
                Directory.CreateDirectory(samplesDir);
            }

            // Reset here and set by each migration step and by any image cleanup that reports a
            // change, so it records whether loading altered the project.
            Upgrade = false;

            // Migrations chain: a version 4 file goes to 5 here, to 6 in the next block, and to 7
            // in the one after. Only page definitions one level down, inside
            // PageDefinitionCollection children, are upgraded along with the top-level pages.
            if (Version < 5)
            {
                Version = 5;

                foreach (var page in Pages)
                {
                    page.Images.Upgrade(samplesDir);

                    if (page.Children != null)
                    {
                        foreach (var child in page.Children.OfType<PageDefinitionCollection>())
                        {
                            foreach (PageDefinition childPage in child.Children)
                            {
                                childPage.Images.Upgrade(samplesDir);
                            }
                        }
                    }
                }

                foreach (var batch in Batches)
                {
                    batch.Upgrade(samplesDir);
                }

                foreach (var document in Documents)
                {
                    document.Upgrade(samplesDir);
                }

                Images.Upgrade(samplesDir);

                Upgrade = true;
            }

            var bools = new string[] { "Yes", "No" };

            // Turns the old root attributes into parameters. For example, showLogs="true" gives
            // ShowLogs "Yes", and a missing jpegQuality gives JpegQuality "-1". Existing
            // parameters are not overwritten.
            if (Version < 6)
            {
                Version = 6;

                if (!Parameters.FindParameter("ShowLogs"))
                {
                    Parameters.AddParameter("ShowLogs", showLogs ? "Yes" : "No", bools);
                }

                if (!Parameters.FindParameter("ShowScanSummary"))
                {
                    Parameters.AddParameter("ShowScanSummary", showSummary ? "Yes" : "No", bools);
                }

                if (!Parameters.FindParameter("ShowExportSummary"))
                {
                    Parameters.AddParameter("ShowExportSummary", showSummary ? "Yes" : "No", bools);
                }

                if (!Parameters.FindParameter("JpegQuality"))
                {
                    Parameters.AddParameter("JpegQuality", jpegQuality.ToString());
                }

                Upgrade = true;
            }

            // Moving from 6 to 7 only drops the TreeVirtualization parameter.
            if (Version == 6)
            {
                Parameters.RemoveParameter("TreeVirtualization");

                this.Version = 7;

                Upgrade = true;
            }

            // These checks run for every version, so a parameter missing from any file is added
            // with the default shown.
            if (!Parameters.FindParameter("History"))
            {
                Parameters.AddParameter("History", "0");
            }

            if (!Parameters.FindParameter("AutoSelectInvalid"))
            {
                Parameters.AddParameter("AutoSelectInvalid", "No", bools);
            }

            if (!Parameters.FindParameter("AutoZoom"))
            {
                Parameters.AddParameter("AutoZoom", "Yes", bools);
            }

            if (!Parameters.FindParameter("AutoCapture"))
            {
                Parameters.AddParameter("AutoCapture", "Yes", bools);
            }

            if (!Parameters.FindParameter("AutoProcess"))
            {
                Parameters.AddParameter("AutoProcess", "No", bools);
            }

            if (!Parameters.FindParameter("ResetVariables"))
            {
                Parameters.AddParameter("ResetVariables", "No", bools);
            }

            if (!Parameters.FindParameter("ResetExportFlag"))
            {
                Parameters.AddParameter("ResetExportFlag", "No", bools);
            }

            if (!Parameters.FindParameter("StrictIndexEvaluation"))
            {
                Parameters.AddParameter("StrictIndexEvaluation", SystemVariables.StrictIndexEvaluation ? "Yes" : "No", bools);
            }

            if (!Parameters.FindParameter("StrictIndexValidation"))
            {
                Parameters.AddParameter("StrictIndexValidation", SystemVariables.StrictIndexValidation ? "Yes" : "No", bools);
            }

            // Reorders StrictIndexEvaluation relative to StrictIndexValidation on every load, not
            // only when either one was just added, and only when both are present.
            var evaluationParameter = Parameters.GetParameter("StrictIndexEvaluation");

            var validationParameter = Parameters.GetParameter("StrictIndexValidation");

            if (evaluationParameter != null && validationParameter != null)
            {
                Parameters.Move(Parameters.IndexOf(evaluationParameter), Parameters.IndexOf(validationParameter));
            }

            if (!Parameters.FindParameter("AllowSplitMergeInViewer"))
            {
                Parameters.AddParameter("AllowSplitMergeInViewer", SystemVariables.AllowSplitMergeInViewer ? "Yes" : "No", bools);
            }

            // Invoice-specific parameters are added only when the advanced invoice feature is
            // available and the project is flagged Invoice.
            if (Feature.HasInvoiceAdv() && Invoice)
            {
                if (!Parameters.FindParameter("LineItems"))
                {
                    Parameters.AddParameter("LineItems", "Yes", bools);
                }

                if (!Parameters.FindParameter("SkipWebVerify"))
                {
                    Parameters.AddParameter("SkipWebVerify", "No", bools);
                }

                if (!Parameters.FindParameter("ExportXtractErrors"))
                {
                    Parameters.AddParameter("ExportXtractErrors", "Yes", bools);
                }
            }

            // Invoice projects default to not scanning after validation; all other projects
            // default to scanning.
            if (!Parameters.FindParameter("ScanAfterValidation"))
            {
                Parameters.AddParameter("ScanAfterValidation", Invoice ? "No" : "Yes", bools);
            }

            if (!Parameters.FindParameter("ExportAll"))
            {
                Parameters.AddParameter("ExportAll", "No", bools);
            }

            // The bool returned by the two-argument FindParameter is stored as the global flag.
            SystemVariables.ExportAll = Parameters.FindParameter("ExportAll", "Yes");

            if (!Parameters.FindParameter("ExportValueNotKey"))
            {
                Parameters.AddParameter("ExportValueNotKey", "No", bools);
            }

            SystemVariables.ExportValueNotKey = Parameters.FindParameter("ExportValueNotKey", "Yes");

            // DateVariablesAsString is read but never added, so it matters only when the file
            // already contains it.
            SystemVariables.DateVariablesAsString = Parameters.FindParameter("DateVariablesAsString", "Yes");
            // Add check to remove these two parameters only when exporting to xtract.
            if (SystemVariables.AssemblyName == "IPSxForXtract")
            {
                // These two parameters are ensured above and then removed again for this assembly
                // name, so they are dropped again on every load.
                Parameters.RemoveParameter("ResetExportFlag");
                Parameters.RemoveParameter("ScanAfterValidation");
            }
            // DisableEnhancedNaming, UsePhantomJSPDFConverter and SkipInvalidImages are only read
            // here and not added when missing. The converter flag is read before the conditional
            // add below.
            SystemVariables.DisableEnhancedNaming = Parameters.FindParameter("DisableEnhancedNaming", "Yes");

            SystemVariables.UsePhantomJsPdfConverter = Parameters.FindParameter("UsePhantomJSPDFConverter", "Yes");

            SystemVariables.SkipInvalidImages = Parameters.FindParameter("SkipInvalidImages", "Yes");

            // The "DottedLineHighlights" parameter is used when present; otherwise the variant
            // spelling "DottedLineHightlights" is checked.
            if (Parameters.FindParameter("DottedLineHighlights"))
            {
                SystemVariables.DottedLineHighlights = Parameters.FindParameter("DottedLineHighlights", "Yes");
            }
            else
            {
                SystemVariables.DottedLineHighlights = Parameters.FindParameter("DottedLineHightlights", "Yes");
            }

            // The converter parameter is added, set to "No", only when the PhantomJs folder exists
            // and the project has no such parameter yet.
            if (Directory.Exists(SystemVariables.PhantomJsDir) && !Parameters.ContainsParameter("UsePhantomJSPDFConverter"))
            {
                var options = new string[] { "Yes", "No" };

                // Add new parameter "UsePhantomJsPdfConverter" only when the parameter does not exist and Phantomjs folder does exist.
                Parameters.AddParameter("UsePhantomJSPDFConverter", "No", options, false);
            }

            // A new ImportPdfAnnotations parameter takes its default from the current global
            // setting.
            if (!Parameters.FindParameter("ImportPdfAnnotations"))
            {
                Parameters.AddParameter("ImportPdfAnnotations", SystemVariables.ImportPdfAnnotations ? "Yes" : "No", bools);
            }

            // Collects every image still in use across project, page, batch and document
            // definitions; sample files missing from this list are deleted below.
            var imageList = new List<ImageDefinition>();

            // Each Cleanup result is OR-ed into Upgrade, so a change in any collection marks the
            // project as altered.
            Upgrade |= Images.Cleanup(samplesDir);

            foreach (var i in Images)
            {
                imageList.Add(i);
            }

            foreach (var page in Pages)
            {
                if (page.Images != null)
                {
                    Upgrade |= page.Images.Cleanup(samplesDir);
                }

                // GetImages adds the page's images, and possibly nested ones, to the shared list.
                page.GetImages(imageList);
            }

            foreach (var b in Batches)
            {
                if (b.Images != null)
                {
                    Upgrade |= b.Images.Cleanup(samplesDir);
                }

                // AddRange runs only when b.Images is not null, as Cleanup does.
                if (b.Images != null)
                {
                    imageList.AddRange(b.Images);
                }
            }

            // When batches are hidden, Batches is detached from this project as parent. If any
            // batch definitions exist, a BatchFieldsDefinition built from the first one, with its
            // children cleared, is inserted at Batches' former index in Children.
            if (!SystemVariables.ShowBatches)
            {
                int i = Children.IndexOf(Batches);

                Batches.Parent = null;

                if (Batches.Count > 0)
                {
                    var f = new BatchFieldsDefinition(Batches[0]);

                    f.Children.Clear();

                    if (i > -1)
                    {
                        Children.Insert(i, f);
                    }
                }
            }

            // Documents get the same image cleanup and collection as batches.
            foreach (var d in Documents)
            {
                if (d.Images != null)
                {
                    Upgrade |= d.Images.Cleanup(samplesDir);
                }

                if (d.Images != null)
                {
                    imageList.AddRange(d.Images);
                }
            }

            // Same treatment as hidden batches, using the first document definition.
            if (!SystemVariables.ShowDocuments)
            {
                int i = Children.IndexOf(Documents);

                Documents.Parent = null;

                if (Documents.Count > 0)
                {
                    var f = new DocumentFieldsDefinition(Documents[0]);

                    f.Children.Clear();

                    if (i > -1)
                    {
                        Children.Insert(i, f);
                    }
                }
            }

            // Deletes each sample file whose name matches no image DisplayName, compared
            // case-insensitively; with a.tif and b.tif present and only a.tif referenced, b.tif is
            // deleted. Any exception, including one from an image with a null DisplayName, is
            // swallowed and the file is kept.
            var directory = new DirectoryInfo(samplesDir);

            foreach (var file in directory.EnumerateFiles())
            {
                try
                {
                    if (!imageList.Any(image => image.DisplayName.Equals(file.Name, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        File.Delete(file.FullName);
                    }
                }
                catch (Exception)
                {
                }
            }

            // Strips characters that are invalid in file names, so "Q1/Q2" becomes "Q1Q2".
            if (!string.IsNullOrEmpty(DisplayName))
            {
                var invalidChars = System.IO.Path.GetInvalidFileNameChars();

                foreach (var x in invalidChars)
                {
                    if (DisplayName.Contains(x))
                    {
                        DisplayName = DisplayName.Replace(x.ToString(), "");
                    }
                }
            }

            if (ProjectManager.CurrentUser != null)
            {
                SystemVariables.UserName = ProjectManager.CurrentUser.Name;
            }

            // Runs last so the global context picks up every SystemVariables value set above.
            GlobalContext.Instance.SetSystemVariables();
        }

        /// <summary>
        /// Walks page definitions depth-first, adding each IndexingType whose Fields is non-null
        /// and recursing into the definition's own Pages. A null collection ends that branch.
        /// </summary>
        private void GetIndexingTypes(PageDefinitionCollection pages, ref List<IndexingType> types)
        {
            if (pages == null)
            {
                return;
            }

            foreach (PageDefinition pd in pages)
            {
                if (pd.IndexingType.Fields != null)
                {
                    types.Add(pd.IndexingType);
                }

                GetIndexingTypes(pd.Pages, ref types);
            }
        }

        /// <summary>
        /// Builds a fresh list of indexing types with non-null Fields for batch definitions and
        /// another for document definitions, and registers each with TypesContext under its item
        /// type.
        /// </summary>
        private void SetIndexingTypes()
        {
            var types = new List<IndexingType>();

            GetIndexingTypes(Pages, ref types);

            types = new List<IndexingType>();

            foreach (var bd in Batches)
            {
                if (bd.IndexingType.Fields != null)
                {
                    types.Add(bd.IndexingType);
                }
            }

            TypesContext.SetIndexingTypes(ItemType.Batch, types);

            types = new List<IndexingType>();

            foreach (var dd in Documents)
            {
                if (dd.IndexingType.Fields != null)
                {
                    types.Add(dd.IndexingType);
                }
            }

            TypesContext.SetIndexingTypes(ItemType.Document, types);
        }

        /// <summary>
        /// Stores a hash of the serialized project twice, once with Write(false) and once with
        /// Write(true), as the full and limited footprints.
        /// </summary>
        public void TakeFootprint()
        {
            _footprint = Crypto.Hash(Write(false));

            _limitedFootprint = Crypto.Hash(Write(true));
        }
	}
}
