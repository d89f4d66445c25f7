/*
 * Defines a delete step that, on each run whose condition holds or is empty, marks either the
 * current image or its whole page as deleted. The factory stores itself in a static Instance that
 * the settings constructor reads, so a factory must exist before any settings are made. Settings
 * persist a page flag and a condition through XML and SetOption. Each context tracks the current
 * front page, while a static list of page GUIDs, shared by every context and emptied only when
 * First is set, carries page deletions into the export pass.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml;
using IPSxCore;
using IPSxCore.Expression;
using WPFLocalizeExtension.Engine;

// ReSharper disable once BadNamespaceBrackets
namespace DraneTia
{
    public class DeleteFactory : PluginFactory
    {
        public DeleteFactory()
        {
            // Every later DeleteSettings and Delete.Factory read this static, so the most recently
            // built factory is the one they get.
            Instance = this;
            Description = new PluginDescription("Sorting", "Delete", "Delete", "", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service)
        {
            return new Delete();
        }

        public override Settings CreateSettings()
        {
            return new DeleteSettings();
        }

        // Special usage : to customize the UI based on the Settings instance
        public override Control CreateUserInterface(Settings settings, object parameter = null)
        {
            // Settings of another type become null here, and DeleteControl reads their Condition
            // at once, so callers must pass a DeleteSettings.
            return new DeleteControl(settings as DeleteSettings);
        }
    }

    public class DeleteSettings : Settings
    {
        private bool _page = false;

        internal DeleteSettings() : base(DeleteFactory.Instance)
        {
        }

        public bool Page
        {
            get
            {
                return _page;
            }
            set
            {
                _page = value;
                OnPropertyChanged("Page");
            }
        }

        /// <summary>
        /// Static, so it is shared by every delete step; when true, the next Begin empties the
        /// shared page list and sets it back to false.
        /// </summary>
        public static bool First { get; set; } = false;

        public override object Clone()
        {
            var clone = new DeleteSettings
            {
                Page = Page,
                Condition = (BooleanExpression)Condition.Clone(),
            };

            clone.CopyBase(this);

            return clone;
        }

        public override void Read(XmlReader xml)
        {
            // Both capitalizations of the page attribute are accepted, and Write emits the
            // lower-case one; an unparsable value leaves Page unchanged through SetOption.
            var value = xml.GetAttribute("Page");
            if (String.IsNullOrEmpty(value))
            {
                value = xml.GetAttribute("page");
            }
            if (!String.IsNullOrEmpty(value))
            {
                SetOption("Page", value);
            }

            // Condition is reset first, so XML with no Condition child yields an empty condition
            // rather than keeping the previous one.
            Condition = new BooleanExpression();
            if (!xml.IsEmptyElement)
            {
                var depth = xml.Depth;
                // Reads descendants until the reader climbs back to the element's own depth,
                // taking the text of any Condition child whatever its case.
                while (xml.Read() && xml.Depth > depth)
                {
                    if (xml.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    if (xml.Name.Equals("Condition", StringComparison.InvariantCultureIgnoreCase))
                    {
                        value = xml.ReadElementContentAsString();
                        Condition = new BooleanExpression(value);
                    }
                }
            }
            else
            {
                // An empty element has no end tag, so a single Read steps past it.
                xml.Read();
            }
        }

        public override void Write(XmlWriter xml)
        {
            // bool.ToString writes True or False, which bool.TryParse in SetOption reads back
            // regardless of case.
            xml.WriteAttributeString("page", Page.ToString());
            Condition?.Write(xml, "Condition");
        }

        public override void Refactor(string oldValue, string newValue)
        {
            Condition?.Refactor(oldValue, newValue);
        }

        public override bool SetOption(string name, string value)
        {
            var ret = true;
            var option = false;
            switch (name.ToLower())
            {
                case "variable":
                case "variablename":
                    option = true;
                    break;
                case "condition":
                case "expression":
                    if (Condition == null)
                    {
                        Condition = new BooleanExpression();
                    }
                    Condition.Expression = value;
                    break;
                case "page":
                    bool bValue;
                    option = bool.TryParse(value, out bValue);
                    if (option)
                    {
                        Page = bValue;
                    }
                    break;
                default:
                    ret = false;
                    break;
            }

            // Only the variable names and a parsable page value return true; condition and
            // expression names store the text but leave option false, and unknown names set ret to
            // false.
            return ret && option;
        }
    }

    class Delete : Plugin
    {
        public override PluginFactory Factory
        {
            get { return DeleteFactory.Instance; }
        }

        public override IPluginContext Begin(Settings settings)
        {
            var context = new Context(settings);

            (settings as DeleteSettings).Condition?.Parse();

            // The shared page list survives across runs until a step begins with First set, which
            // empties it once.
            if (DeleteSettings.First)
            {
                context.ClearPages();
                DeleteSettings.First = false;
            }

            return context;
        }

        public override void Run(IPluginContext context)
        {
            (context as Context).Run();
        }

        private class Context : IPluginContext
        {
            private IPSxCore.Page _front;
            private bool _delete;
            private static readonly List<string> Pages = new List<string>();

            public Context(Settings settings)
                : base(settings)
            {
            }

            public void Run()
            {
                var settings = (DeleteSettings) Settings;

                var guid = Stream.Global.Page.Guid.ToString();
                // A front page starts a new sheet: it is remembered for a later rear-page
                // deletion, and the carry-over flag is cleared.
                if (Stream.Global.Page.Node.IsFront)
                {
                    _front = Stream.Global.Page;
                    _delete = false;
                }

                // During export, once a page has been deleted, every following page is added to
                // the list until the next front page resets _delete. Any page already listed is
                // deleted without evaluating the condition.
                if (Stream.Global.IsExporting)
                {
                    if (_delete)
                    {
                        Pages.Add(guid);
                    }

                    if (Pages.Contains(guid))
                    {
                        GlobalContext.DeletePage = true;
                        Stream.Global.PageDeleted = true;
                        return;
                    }
                }

                // An empty condition, or one whose result is not a bool, leaves ok true, so the
                // deletion goes ahead.
                bool ok = true;
                if (!String.IsNullOrEmpty(settings.Condition?.Expression))
                {
                    var output = settings.Condition.Evaluate(Stream.Global.Variables);
                    if (output is bool)
                    {
                        ok = (bool)output;
                    }
                }

                if (!ok)
                {
                    return;
                }

                // Page mode deletes the whole sheet: the current page and, on a rear page, the
                // remembered front page are listed. Example: duplex front A then rear B matching
                // the condition lists B and A.
                if (settings.Page)
                {
                    Pages.Add(Stream.Global.Page.Guid.ToString());
                    if (!Stream.Global.Page.Node.IsFront && _front != null)
                    {
                        Pages.Add(_front.Guid.ToString());
                    }
                    _delete = true;
                    GlobalContext.DeletePage = true;
                    // Outside export the page node is flagged directly; during export only the
                    // flags and the shared list record the deletion.
                    if (!Stream.Global.IsExporting)
                    {
                        var page = Stream.Global.Page;
                        if (page != null)
                        {
                            page.Node.IsDeleted = true;
                        }
                    }
                    Stream.Global.PageDeleted = true;

                    // For a duplex rear page, the document node's second-to-last child is flagged
                    // too, provided it has a Front; a document with fewer than two children is
                    // left alone.
                    if (Stream.Global.Rear
                        && Stream.Global.Duplex)
                    {
                        var node = Stream.Global.Document?.Node;
                        if (node?.Children != null && node.Children.Count > 1)
                        {
                            var index = node.Children.Count - 2;
                            var prev = node.Children[index];
                            if (prev?.Front != null)
                            {
                                prev.IsDeleted = true;
                            }
                        }
                    }
                }
                else
                {
                    // Image mode flags only the current image: its node is marked directly outside
                    // export, and ImageDeleted is set in all cases.
                    if (!Stream.Global.IsExporting)
                    {
                        var image = Stream.Global.Image;
                        if (image != null)
                        {
                            image.Node.IsDeleted = true;
                        }
                    }
                    Stream.Global.ImageDeleted = true;
                }
            }

            public void ClearPages()
            {
                Pages.Clear();
            }
        }
    }
}
