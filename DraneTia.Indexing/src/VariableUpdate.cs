/*
 * Applies one batch or document action to the current page when an optional boolean condition
 * holds: naming evaluates a string expression, separation starts a new batch or document, and
 * identification sets the type of the current one. UpdateFactory registers itself in a static
 * field, and UpdateSettings and Update both reach the factory through it, so a factory must be
 * constructed before either is used. Settings are saved as XML attributes (Action, Type, Counter)
 * and child elements (Condition, Expression), and SetOption serves both Read and name-based
 * configuration. Begin parses the condition once, then Run evaluates it and acts against the
 * shared Stream.Global state for each page.
 */
using System;
using System.Windows.Controls;
using System.Xml;
using IPSxCore;
using IPSxCore.Expression;
using WPFLocalizeExtension.Engine;

// ReSharper disable once BadNamespaceBrackets
namespace DraneTia
{
    public class UpdateFactory : PluginFactory
    {
        /// <summary>
        /// Read by every UpdateSettings constructor; before any UpdateFactory is constructed it is
        /// null, and that null is what the settings base receives.
        /// </summary>
        private static PluginFactory _instance;

        /// <summary>
        /// Each construction replaces the static instance that new settings are attached to.
        /// </summary>
        public UpdateFactory()
        {
            _instance = this;
            Description = new PluginDescription("Sorting", "Update", "Update", "", 1, 0);
        }

        internal static PluginFactory Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The service argument is not used; each call returns a new Update, which finds its
        /// factory through the static Instance rather than holding a reference.
        /// </summary>
        public override Plugin CreateInstance(IService service)
        {
            return new Update();
        }

        public override Settings CreateSettings()
        {
            return new UpdateSettings();
        }

        // Special usage : to customize the UI based on the Settings instance
        public override Control CreateUserInterface(Settings settings, object parameter = null)
        {
            // The as cast hands the control null when the settings object is not UpdateSettings.
            return new UpdateControl(settings as UpdateSettings);
        }
    } 
    
    /// <summary>
    /// Holds the chosen action, the target type name, the page count for document separation, the
    /// inherited Condition that gates the action, and the Expression that produces names for the
    /// naming actions.
    /// </summary>
    public class UpdateSettings : Settings
    {
        private string _type;
        private int _counter;

        /// <summary>
        /// Attaches the new settings to whichever factory was constructed most recently.
        /// </summary>
        public UpdateSettings() : base(UpdateFactory.Instance)
        {
        }

        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        public int Counter
        {
            get { return _counter; }
            set
            {
                _counter = value;
                OnPropertyChanged("Counter");
            }
        }

        /// <summary>
        /// Unlike Type and Counter, these two setters raise no property change notification.
        /// </summary>
        public UpdateAction Action { get; set; }
        public StringExpression Expression { get; set; }

        public override string LocalizedName
        {
            get
            {
                switch (Action)
                {
                    case UpdateAction.BatchNaming:
                        return LocalizeDictionary.GetString("WizardAddBatchNaming");
                    case UpdateAction.BatchSeparation:
                        return LocalizeDictionary.GetString("WizardBatchSeparation");
                    case UpdateAction.BatchIdentification:
                        return LocalizeDictionary.GetString("BatchIdentification");
                    case UpdateAction.DocumentNaming:
                        return LocalizeDictionary.GetString("WizardAddDocumentNaming");
                    case UpdateAction.DocumentSeparation:
                        return LocalizeDictionary.GetString("WizardDocumentSeparation");
                    case UpdateAction.DocumentIdentification:
                        return LocalizeDictionary.GetString("DocumentIdentification");
                }

                // Actions without a localized name fall back to the display name.
                return DisplayName;
            }
        }

        /// <summary>
        /// Each expression is copied through its own Clone and stays null in the copy when absent;
        /// CopyBase then copies the inherited settings state.
        /// </summary>
        public override object Clone()
        {
            var clone = new UpdateSettings
            {
                Action = Action,
                Type = Type,
                Counter = Counter,
                Condition = (BooleanExpression)Condition?.Clone(),
                Expression = (StringExpression)Expression?.Clone(),
            };

            clone.CopyBase(this);

            return clone;
        }

        public override void Read(XmlReader xml)
        {
            // Missing attributes reach SetOption as null. For Action a null value throws inside
            // the equality checks, so a stored Action attribute is required.
            var value = xml.GetAttribute("Action");
            SetOption("Action", value);

            value = xml.GetAttribute("Type");
            // A missing Type attribute sets Type to null.
            SetOption("Type", value);

            value = xml.GetAttribute("Counter");
            // A missing Counter attribute gives null, int.TryParse fails, and Counter keeps its
            // current value instead of resetting to 0.
            SetOption("Counter", value);

            // Both expressions are reset so that child elements absent from the XML do not keep
            // values from an earlier read.
            Condition = null;
            Expression = null;
            if (!xml.IsEmptyElement)
            {
                int depth = xml.Depth;
                // Reads only the children of the current element and stops at its end tag, leaving
                // the reader on the next node.
                var advanced = false;
                // ReadElementContentAsString already moves the reader past the element it reads,
                // so advanced skips the next Read; otherwise, in
                // <Condition>a</Condition><Expression>b</Expression> the reader would step over
                // Expression after reading Condition.
                while ((advanced || xml.Read()) && xml.Depth > depth)
                {
                    advanced = false;
                    if (xml.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    // Element names match in any casing, and because the loop visits every node
                    // deeper than the start element, a Condition or Expression nested inside an
                    // unknown child is also picked up.
                    if (xml.Name.Equals("Condition", StringComparison.InvariantCultureIgnoreCase))
                    {
                        value = xml.ReadElementContentAsString();
                        Condition = new BooleanExpression(value);
                        advanced = true;
                    }
                    else if (xml.Name.Equals("Expression", StringComparison.InvariantCultureIgnoreCase))
                    {
                        value = xml.ReadElementContentAsString();
                        Expression = new StringExpression(value);
                        advanced = true;
                    }
                }
            }
            else
            {
                // An empty element has no end tag, so one read moves past it.
                xml.Read();
            }
        }

        public override void Write(XmlWriter xml)
        {
            // The names written here are the same strings SetOption compares against, so a write
            // followed by a read restores the action.
            switch (Action)
            {
                case UpdateAction.BatchNaming:
                    xml.WriteAttributeString("Action", "BatchNaming");
                    break;
                case UpdateAction.BatchSeparation:
                    xml.WriteAttributeString("Action", "BatchSeparation");
                    break;
                case UpdateAction.BatchIdentification:
                    xml.WriteAttributeString("Action", "BatchIdentification");
                    break;
                case UpdateAction.DocumentNaming:
                    xml.WriteAttributeString("Action", "DocumentNaming");
                    break;
                case UpdateAction.DocumentSeparation:
                    xml.WriteAttributeString("Action", "DocumentSeparation");
                    break;
                case UpdateAction.DocumentIdentification:
                    xml.WriteAttributeString("Action", "DocumentIdentification");
                    break;
            }

            // A null Type is omitted, and reading it back gives null again.
            if (Type != null)
            {
                xml.WriteAttributeString("Type", Type);
            }

            // A zero or negative counter is omitted and reads back as the field default 0.
            if (Counter > 0)
            {
                xml.WriteAttributeString("Counter", Counter.ToString());
            }
            
            Condition?.Write(xml, "Condition");
            Expression?.Write(xml, "Expression");
        }

        /// <summary>
        /// Forwards the old and new value to whichever of the two expressions is present.
        /// </summary>
        public override void Refactor(string oldValue, string newValue)
        {
            Condition?.Refactor(oldValue, newValue);
            Expression?.Refactor(oldValue, newValue);
        }

        /// <summary>
        /// The name is lower-cased before matching, so any casing works; the method returns false
        /// only for a name it does not know, even when the value was ignored.
        /// </summary>
        public override bool SetOption(string name, string value)
        {
            var ret = true;
            switch (name.ToLower())
            {
                case "condition":
                    if (Condition == null)
                    {
                        Condition = new BooleanExpression();
                    }
                    Condition.Expression = value;
                    break;
                // Like condition, a missing expression object is created on first use and then
                // takes the raw text.
                case "expression":
                    if (Expression == null)
                    {
                        Expression = new StringExpression();
                    }
                    Expression.Expression = value;
                    break;
                // An unrecognised action name leaves Action unchanged but still returns true.
                case "action":
                    if (value.Equals("BatchNaming", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Action = UpdateAction.BatchNaming;
                    }
                    else if (value.Equals("BatchSeparation", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Action = UpdateAction.BatchSeparation;
                    }
                    else if (value.Equals("BatchIdentification", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Action = UpdateAction.BatchIdentification;
                    }
                    else if (value.Equals("DocumentNaming", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Action = UpdateAction.DocumentNaming;
                    }
                    else if (value.Equals("DocumentSeparation", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Action = UpdateAction.DocumentSeparation;
                    }
                    else if (value.Equals("DocumentIdentification", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Action = UpdateAction.DocumentIdentification;
                    }
                    break;
                // Stored verbatim, null included; Run resolves it against the indexing types and
                // falls back to a default.
                case "type":
                    Type = value;
                    break;
                case "counter":
                    int counter;
                    // An unparsable counter is ignored silently.
                    if (int.TryParse(value, out counter))
                    {
                        Counter = counter;
                    }
                    break;
                default:
                    ret = false;
                    break;
            }

            return ret;
        }
    }

    /// <summary>
    /// Plugin that runs an UpdateSettings action once per page, using a fresh Context from each
    /// Begin.
    /// </summary>
    class Update : Plugin
    {
        public override PluginFactory Factory
        {
            get { return UpdateFactory.Instance; }
        }

        /// <summary>
        /// The context is built before the null check, so a missing condition still gives a usable
        /// context that treats every page as matching.
        /// </summary>
        public override IPluginContext Begin(Settings settings)
        {
            var context = new Context(settings);

            var expression = ((UpdateSettings)settings).Condition;
            if (expression == null)
            {
                return context;
            }

            // The condition is parsed once per run, before any page is processed.
            expression.Parse();

            return context;
        }

        /// <summary>
        /// Expects the context returned by Begin; the cast gives null for any other context type.
        /// </summary>
        public override void Run(IPluginContext context)
        {
            (context as Context).Run();
        }

        /// <summary>
        /// Per-run state is just the settings; the work for each page happens in Run, and Move
        /// serves document separation.
        /// </summary>
        private class Context : IPluginContext
        {
            public Context(Settings settings)
                : base(settings)
            {
            }

            /// <summary>
            /// Moves up to count pages that come before node into the front of root, nearest page
            /// first, so their original order is kept. Page.Index and Page.Count go up once per
            /// page moved. Stops early when no earlier page exists.
            /// </summary>
            void Move(Node root, Node node, int count)
            {
                // A count of zero or less moves nothing. For example, with count 2 and pages P1,
                // P2 before node, P2 is moved first and then P1 is inserted ahead of it, giving
                // P1, P2 at the start of root.
                while (count > 0 && node != null)
                {
                    node = node.GetPrev(n => n.Type == ItemType.Page);
                    if (node == null)
                    {
                        break;
                    }

                    // Removing the page from its old parent before inserting it keeps it in only
                    // one place in the tree.
                    node.Parent.Children.Remove(node);
                    root.Children.Insert(0, node);

                    // Both counters go up by one for each page moved, so with count 2 and two
                    // earlier pages each rises by 2.
                    Stream.Global.Increment("Page.Index");
                    Stream.Global.Increment("Page.Count");

                    count--;
                }

                // Sent even when no page was moved.
                PluginManager.SendEvent(new AppEvent("Update", null));
            }

            public void Run()
            {
                var settings = (UpdateSettings) Settings;

                var ok = true;
                // A null condition or an empty expression skips evaluation and leaves ok true, so
                // the action runs on every page.
                if (settings.Condition != null
                    && !String.IsNullOrEmpty(settings.Condition.Expression))
                {
                    var output = settings.Condition.Evaluate(Stream.Global.Variables);
                    // A condition that yields a non-boolean result counts as true.
                    if (output is bool)
                    {
                        ok = (bool)output;
                    }
                }

                if (!ok)
                {
                    return;
                }

                // Captured before any action runs, so Move starts from the page that triggered the
                // separation rather than from anything created afterwards.
                var page = Stream.Global.Page.Node;

                // The target type falls back to the default batch or document type when Type is
                // null or unknown, so kind is never null for separation or identification actions.
                IndexingType kind = null;
                // For the naming actions kind is resolved but not used; only separation and
                // identification read it.
                if (settings.Action == UpdateAction.BatchNaming || settings.Action == UpdateAction.BatchSeparation || settings.Action == UpdateAction.BatchIdentification)
                {
                    kind = IndexingTypeCollection.Get(settings.Type, ItemType.Batch) ?? IndexingTypeCollection.DefaultBatchType;
                }

                if (settings.Action == UpdateAction.DocumentNaming || settings.Action == UpdateAction.DocumentSeparation || settings.Action == UpdateAction.DocumentIdentification)
                {
                    kind = IndexingTypeCollection.Get(settings.Type, ItemType.Document) ?? IndexingTypeCollection.DefaultDocumentType;
                }

                // Batch naming runs only when an expression text is present; otherwise the batch
                // keeps its current name.
                if (settings.Action == UpdateAction.BatchNaming)
                {
                    if (settings.Expression != null && !String.IsNullOrEmpty(settings.Expression.Expression))
                    {
                        var name = settings.Expression.Evaluate(Stream.Global.Variables) as string;
                        // A non-string result gives a null name.
                        Stream.Global.Batch.Node.Rename(name, true, true);
                    }
                }

                // Batch separation only starts the new batch; unlike document separation it moves
                // no earlier pages.
                if (kind != null && settings.Action == UpdateAction.BatchSeparation)
                {
                    Stream.Global.NewBatch(null, kind);
                }

                // The null-conditional skips identification when there is no current batch.
                if (kind != null && settings.Action == UpdateAction.BatchIdentification)
                {
                    Stream.Global.Batch?.SetKind(kind);
                }

                // Same as batch naming but applied to the current document, which is dereferenced
                // without a null check.
                if (settings.Action == UpdateAction.DocumentNaming)
                {
                    if (settings.Expression != null && !String.IsNullOrEmpty(settings.Expression.Expression))
                    {
                        var name = settings.Expression.Evaluate(Stream.Global.Variables) as string;
                        Stream.Global.Document.Node.Rename(name, true, true);
                    }
                }

                if (kind != null && settings.Action == UpdateAction.DocumentSeparation)
                {
                    // The new document must exist before Move so that earlier pages can be placed
                    // into it.
                    Stream.Global.NewDocument(null, kind);
                    // With Counter 0 no page moves but the Update event is still sent; with
                    // Counter 2 and three earlier pages only the two nearest move.
                    Move(Stream.Global.Document.Node, page, settings.Counter);
                }

                if (kind != null && settings.Action == UpdateAction.DocumentIdentification)
                {
                    // When there is no current document, identification does nothing.
                    Stream.Global.Document?.SetKind(kind);
                }
            }
        }
    }
}
