/*
 * Keeps a counter in settings, raises it by one whenever a condition holds, and stores it in a
 * stream variable on each run. Begin prepares the context, Run calls Assign for every item, and
 * End unregisters the event listener that Assign registers on its first call. Reset chooses when
 * the counter returns to zero: 0 never, 1 when the date changes, 2 when the batch changes, and 3
 * once a stored yearly date is reached. The Stamp in settings holds what the reset compares
 * against: the last date, the last batch GUID, or the next yearly date.
 */
namespace DraneTia
{
    using System;
    using System.Globalization;

    using IPSx.Api;
    using IPSxCore;

    internal class SetCounter : Plugin
    {
        public override PluginFactory Factory
        {
            get
            {
                return SetCounterFactory.Instance;
            }
        }

        public override IPluginContext Begin(Settings settings)
        {
            Context context = new Context(settings);
            context.Begin();
            return context;
        }

        public override void Run(IPluginContext context)
        {
            ((Context)context).Assign();
        }

        public override void End(IPluginContext context)
        {
            ((Context)context).End();
        }

        private class Context : IPluginContext, IEventListener
        {
            /// <summary>
            /// Guards against registering for events more than once per context.
            /// </summary>
            private bool _registered;

            public Context(Settings settings)
            : base(settings)
            {
            }

            /// <summary>
            /// Clearing the stamp in per-batch mode makes the first batch seen count as new, so the
            /// counter starts from zero.
            /// </summary>
            public void Begin()
            {
                _registered = false;
                SetCounterSettings settings = (SetCounterSettings)this.Settings;
                if (settings.Reset == 2)
                {
                    settings.Stamp = string.Empty;
                }
            }

            public void End()
            {
                GlobalContext.Unregister(this);
            }

            /// <summary>
            /// Order matters here: the reset check runs before the condition increments, so the
            /// item that triggers a reset can count as 1 right away.
            /// </summary>
            public void Assign()
            {
                if (_registered == false)
                {
                    GlobalContext.Register(this);
                    _registered = true;
                }

                string today = null;
                Folder folder;
                SetCounterSettings settings = (SetCounterSettings)Settings;
                object value;
                if (settings.Reset == 1 || settings.Reset == 3)
                {
                    today = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                }

                // Uses the document's parent folder when the stream has no current batch.
                folder = Stream.Global.Batch;
                if (folder == null && Stream.Global.Document?.Parent != null)
                {
                    folder = Stream.Global.Document.Parent.Item as Folder;
                }

                if (settings.Reset == 2 && folder != null)
                {
                    today = folder.Guid.ToString();
                }

                // In mode 3 the stamp holds the next reset date rather than today. The branch
                // therefore always runs, and the date test inside it decides.
                if (today != null && (today != settings.Stamp || settings.Reset == 3))
                {
                    if (settings.Reset == 2 || settings.Reset == 1)
                    {
                        settings.Value = 0;
                        settings.Stamp = today;
                    }
                    else if (settings.Reset == 3)
                    {
                        // Example: a stamp of 03/15/2023 with today 06/01/2024 resets the counter
                        // and shifts the stamp to 03/15/2024. That date is not after today, so the
                        // stamp becomes 03/15/2025.
                        var stampDate = DateTime.ParseExact(settings.Stamp, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                        if (DateTime.Now.Date >= stampDate.Date)
                        {
                            settings.Value = 0;
                            stampDate = stampDate.AddYears(DateTime.Now.Year - stampDate.Year);
                            if (stampDate.Date <= DateTime.Now.Date)
                            {
                                stampDate = stampDate.AddYears(1);
                            }

                            settings.Stamp = stampDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                        }
                    }
                }

                if (string.IsNullOrEmpty(settings.VariableName))
                {
                    return;
                }

                // The previous value is saved as <name>.LastValue before the new count overwrites
                // it. Null values and empty strings are skipped.
                if (Stream.Global.Variables.ContainsKey(settings.VariableName))
                {
                    object lastValue = Stream.Global.Variables[settings.VariableName];
                    if (lastValue is string && string.IsNullOrEmpty((string)lastValue))
                    {
                        lastValue = null;
                    }

                    if (lastValue != null)
                    {
                        Stream.Global.Variables[settings.VariableName + ".LastValue"] = lastValue;
                    }
                }

                // The counter rises only when the condition evaluates to boolean true. Any other
                // result leaves it unchanged, but it is still written.
                value = settings.Condition.Evaluate(Stream.Global.Variables, false);
                if (value is bool && (bool)value)
                {
                    settings.Value++;
                }

                Stream.Global.Variables[settings.VariableName] = settings.Value;
            }

            /// <summary>
            /// On a batch close in per-batch mode, the variable is set to 0, or to 1 if the
            /// condition holds, without touching settings.Value. Every event returns true.
            /// </summary>
            public bool OnEvent(string name, object parameter)
            {
                if (name == "closeBatch" || name == "closePreviousBatch")
                {
                    SetCounterSettings settings = (SetCounterSettings)this.Settings;
                    if (settings.Reset == 2)
                    {
                        int value = 0;
                        object result = settings.Condition.Evaluate(Stream.Global.Variables, false);
                        if (result is bool && (bool)result)
                        {
                            value++;
                        }

                        Stream.Global.Variables[settings.VariableName] = value;
                    }
                }

                return true;
            }
        }
    }
}
