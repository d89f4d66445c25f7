/*
 * Runs a separation step on the global stream: it either starts or reuses a batch, or starts a
 * document and places the current page in it, and then settles the resulting folder's type. Begin
 * wraps the settings in a private Context, and Run passes control to Context.Run, which reads
 * SeparationSettings and works on the shared Stream.Global state: the current page, document,
 * batch and variables. The type comes from the fixed Kind setting or, when Kind is empty, from
 * matching a variable's string value against the TypeSorting table. When a document's type
 * changes, the per-type document counters in Core.Context are moved from the old type to the new
 * one.
 */
namespace DraneTia
{
    using System;
    using System.Linq;

    using IPSxCore;

    internal class Separation : Plugin
    {
        public override PluginFactory Factory
        {
            get
            {
                return SeparationFactory.Instance;
            }
        }

        /// <summary>
        /// Each call creates a new Context. Run expects that same object back and casts it, so a
        /// context made by another plugin fails the cast.
        /// </summary>
        public override IPluginContext Begin(Settings settings)
        {
            return new Context(settings);
        }

        public override void Run(IPluginContext context)
        {
            ((Context)context).Run();
        }

        private class Context : IPluginContext
        {
            public Context(Settings settings)
                : base(settings)
            {
            }

            /// <summary>
            /// Marks the stream as separated and then branches on BatchSeparation. The type update
            /// at the end works on whichever folder this branch leaves current, either the batch or
            /// the document.
            /// </summary>
            public void Run()
            {
                var separationSettings = (SeparationSettings)this.Settings;
                var variableName = separationSettings.VariableName;
                Stream.Global.Separator = true;
                Folder folder;
                if (separationSettings.BatchSeparation == true)
                {
                    // Type stays null when Kind is empty or when no batch type has that display
                    // name. The first match wins.
                    IndexingType type = null;
                    if (!string.IsNullOrEmpty(separationSettings.Kind))
                    {
                        foreach (IndexingType item in TypesContext.BatchTypes)
                        {
                            if (item.DisplayName == separationSettings.Kind)
                            {
                                type = item;
                                break;
                            }
                        }
                    }

                    // A new batch is made only when the stream asks for one. Otherwise the current
                    // batch is reused and only renamed for the kind.
                    if (Stream.Global.IsNewBatchRequired())
                    {
                        Stream.Global.NewBatch(null, type, true);
                    }

                    folder = Stream.Global.Batch;
                    folder.Kind = separationSettings.Kind;
                    folder.Node.Rename(Core.Context.GetName(ItemType.Batch, Stream.Global.Variables, folder.Kind), true, true);
                }
                else
                {
                    // Page and document are captured before a new document may be created. As a
                    // result, folder still points at the previous document afterwards and can be
                    // compared with the new one.
                    Page page = Stream.Global.Page;
                    folder = Stream.Global.Document;
                    if (Stream.Global.IsNewDocumentRequired())
                    {
                        IndexingType type = null;
                        if (!string.IsNullOrEmpty(separationSettings.Kind))
                        {
                            // Picks the first document type whose display name equals Kind, or
                            // null if none does.
                            type = TypesContext.DocumentTypes.FirstOrDefault(t => t.DisplayName == separationSettings.Kind);
                        }

                        Stream.Global.NewDocument(null, type, true);
                    }

                    if (Stream.Duplex)
                    {
                        // on the rear side of a new document, move the front page over to it
                        if (Stream.Rear && Stream.Global.Document != folder)
                        {
                            // The previous document's last child is the front page already placed
                            // there. It moves to the new document only when it has a front side.
                            Node last = folder.Node.Children != null ? folder.Node.Children.LastOrDefault() : null;
                            if (last != null && last.Front != null)
                            {
                                Stream.Global.Document.Add(last);
                            }
                        }
                    }

                    // The page that starts a document lands in it, in simplex as in duplex.
                    Stream.Global.Document.Add(page);

                    if (Stream.Global.Document != null && Stream.Global.Document.Node != null && Stream.Global.Document.Node.Children != null)
                    {
                        // The child count after the add is the 1-based position of this page. For
                        // example, a document now holding three pages gives Page.Index 3.
                        Stream.Global.Variables["Page.Index"] = Stream.Global.Document.Node.Children.Count;
                    }
                }

                // A non-empty Kind always wins. The variable lookup is used only when Kind is
                // empty.
                var updateDocumentType = separationSettings.Kind;
                if (string.IsNullOrEmpty(updateDocumentType) && !string.IsNullOrEmpty(variableName))
                {
                    object value;
                    if (Stream.Global.Variables.TryGetValue(variableName, out value) && value is string)
                    {
                        string currentValue = (string)value;
                        if (separationSettings.TypeSorting != null)
                        {
                            // Matching is case-insensitive and the loop does not stop at a match,
                            // so when several entries match, the last one's kind is used. For
                            // example, value "inv" with entries INV→Invoice and Inv→Bill gives
                            // Bill.
                            foreach (var valuekind in separationSettings.TypeSorting)
                            {
                                if (currentValue.Equals(valuekind.Value, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    updateDocumentType = valuekind.Kind;
                                }
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(updateDocumentType))
                {
                    if (separationSettings.BatchSeparation == true)
                    {
                        Stream.Global.Batch.Kind = updateDocumentType;
                    }
                    else
                    {
                        Folder document = Stream.Global.Document;
                        // The document's GUID is published to the global context before its kind
                        // changes.
                        GlobalContext.Instance.Variables["Document.GUID"] = document.Guid;
                        object endDocumentValue;
                        Stream.Global.Variables.TryGetValue("EndDocument", out endDocumentValue);

                        // Counters move only when EndDocument is present and false and the kind
                        // actually changes.
                        if (endDocumentValue != null && !(bool)endDocumentValue && !string.Equals(document.Kind, updateDocumentType))
                        {
                            if (Core.Context != null && Core.Context != null)
                            {
                                // for current type, decrement counter
                                int counter = Core.Context.GetCounter(ItemType.Document, document.Kind) - 1;
                                // Example: an old kind Invoice at 5 and a new kind Letter at 2 end
                                // as Invoice 4 and Letter 3. Both values go to the stream
                                // variables, and also to the global context unless enhanced naming
                                // is disabled.
                                Core.Context.SetCounter(ItemType.Document, document.Kind, counter);
                                Stream.Global.Variables["Document.Counters[" + document.Kind + "]"] = counter;
                                if (!SystemVariables.DisableEnhancedNaming)
                                {
                                    GlobalContext.Instance.Variables["Document.Counters[" + document.Kind + "]"] = counter;
                                }

                                // increment for new type
                                counter = Core.Context.GetCounter(ItemType.Document, updateDocumentType) + 1;
                                Core.Context.SetCounter(ItemType.Document, updateDocumentType, counter);
                                Stream.Global.Variables["Document.Counters[" + updateDocumentType + "]"] = counter;
                                if (!SystemVariables.DisableEnhancedNaming)
                                {
                                    GlobalContext.Instance.Variables["Document.Counters[" + updateDocumentType + "]"] = counter;
                                }

                                Stream.Global.Variables["Document.Type"] = updateDocumentType;
                            }
                        }

                        // Kind and Document.Type are set whether or not the counters moved.
                        document.Kind = updateDocumentType;
                        Stream.Global.Variables["Document.Type"] = updateDocumentType;
                    }
                }
            }
        }
    }
}
