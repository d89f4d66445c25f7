/*
 * Offers a fixed list of image operations, keeps the user's picks in the wizard's options, and
 * turns them into entries on an OperationStackSettings object. Load restores the selection from
 * the ImageOperations option, switching to the UI thread when needed. Next saves the selection,
 * rebuilds the operations summary and may ask the wizard for an operation-target step. Validate
 * saves again and adds each selected operation to the stack. The stack is the wizard's settings if
 * they are an OperationStackSettings, otherwise the first one in the project's operations,
 * otherwise a new one from the ImageProcessing plugin factory.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using RenvaVel;
using IPSxCore;
using DraneTia;
using SydaDor;
#endregion

namespace IPSxDesigner
{
    /// <summary>
    /// Interaction logic for AddImageOperationControl.xaml
    /// </summary>
    public partial class AddImageOperationControl : WizardPageControl
    {
        private readonly WizardControl _wizard;
        /// <summary>
        /// When true, IsValid passes with nothing selected, but Validate still returns false
        /// without a selection.
        /// </summary>
        private bool allowEmptySelection;
        public ObservableCollection<WizardControlImageOperation> Operations { get; set; }

        public AddImageOperationControl(WizardControl wizard, bool allowEmptySelection)
        {
            Operations = new ObservableCollection<WizardControlImageOperation>();
            _wizard = wizard;

            DataContext = this; 

            InitializeComponent();

            // Each code is also the text key; it is what the options string stores between angle
            // brackets and what Validate matches without regard to case.
            Operations.Add(new WizardControlImageOperation("ContrastBrightness", "ContrastBrightness"));
            Operations.Add(new WizardControlImageOperation("Crop","Crop"));
            Operations.Add(new WizardControlImageOperation("Negative","Negative"));
            Operations.Add(new WizardControlImageOperation("Binarize","Binarize"));
            Operations.Add(new WizardControlImageOperation("Grayscale","Grayscale"));
            Operations.Add(new WizardControlImageOperation("ColorDropout","ColorDropout"));
            Operations.Add(new WizardControlImageOperation("AutoRotate", "AutoRotate"));
            Operations.Add(new WizardControlImageOperation("Rotate90", "Rotate90"));
            Operations.Add(new WizardControlImageOperation("Rotate180", "Rotate180"));
            Operations.Add(new WizardControlImageOperation("Rotate270", "Rotate270"));
            Operations.Add(new WizardControlImageOperation("Deskew", "Deskew"));
            Operations.Add(new WizardControlImageOperation("Despeckle", "Despeckle"));
            Operations.Add(new WizardControlImageOperation("LineRemoval", "LineRemoval"));
            Operations.Add(new WizardControlImageOperation("LineRemovalVertical", "LineRemovalVertical"));
            Operations.Add(new WizardControlImageOperation("LineRemovalHorizontal", "LineRemovalHorizontal"));
            Operations.Add(new WizardControlImageOperation("BlackBorderRemoval", "BlackBorderRemoval"));
            Operations.Add(new WizardControlImageOperation("PunchHoleRemoval", "PunchHoleRemoval"));
            Operations.Add(new WizardControlImageOperation("DitherRemoval", "DitherRemoval"));
            Operations.Add(new WizardControlImageOperation("Stamp", "Stamp"));
            Operations.Add(new WizardControlImageOperation("StampImage", "StampImage"));
            Operations.Add(new WizardControlImageOperation("StampBarcode", "StampBarcode"));
            Operations.Add(new WizardControlImageOperation("Downscale", "Downscale"));
            Operations.Add(new WizardControlImageOperation("Perspective", "Perspective"));

            this.allowEmptySelection = allowEmptySelection;
        }

        private void OnLoad()
        {
            LoadOptions();
        }

        /// <summary>
        /// A missing wizard or option leaves the selection as it is, and matches are added without
        /// clearing earlier picks; the test looks for "&lt;Code&gt;", so &lt;LineRemoval&gt; is not
        /// found inside &lt;LineRemovalVertical&gt;.
        /// </summary>
        private void LoadOptions()
        {
            if (_wizard == null)
            {
                return;
            }

            string operations = _wizard.GetOption("ImageOperations");
            if (operations == null)
            {
                return;
            }

            foreach (WizardControlImageOperation operation in Operations)
            {
                if (operations.Contains("<" + operation.Code + ">"))
                {
                    lstOperations.SelectedItems.Add(operation);
                }
            }

        }

        /// <summary>
        /// Selecting Crop and then Deskew stores "&lt;Crop&gt;&lt;Deskew&gt;"; an empty selection
        /// writes nothing, so an earlier stored value remains.
        /// </summary>
        private void SaveOptions()
        {
            if (_wizard == null)
            {
                return;
            }

            string value = "";

            foreach (object item in lstOperations.SelectedItems)
            {
                WizardControlImageOperation operation = item as WizardControlImageOperation;
                if (operation != null)
                {
                    value += "<" + operation.Code + ">";
                }
            }

            if (value.Length > 0)
            {
                _wizard.Options["ImageOperations"] = value;
            }
        }

        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (_wizard != null)
            {
                _wizard.OnNext();
            }
        }

        /// <summary>
        /// SelectedItems belongs to the UI thread, so a call from another thread runs OnLoad
        /// synchronously through Dispatcher.Invoke.
        /// </summary>
        public override bool Load()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(OnLoad));
                return true;
            }

            OnLoad();
            return true;
        }

        /// <summary>
        /// With a wizard project there is always another step, and with wizard settings there is
        /// none; otherwise another step follows only when the current project has more than one
        /// page.
        /// </summary>
        public override bool CanNext()
        {
            if (!IsValid())
            {
                return false;
            }

            if (_wizard.Project != null)
            {
                return true;
            }
            if (_wizard.Settings != null)
            {
                return false;
            }
            if (Project.Current != null)
            {
                if (Project.Current.Pages.Count > 1)
                {
                    return true;
                }
            }

            return false;
        }

        public override bool Next()
        {
            if (_wizard == null)
            {
                return false;
            }

            SaveOptions();

            // The summary entry is emptied and then refilled with the localized names of the
            // current selection, so repeated Next calls do not pile up entries.
            if (_wizard.FindSummaryItem("operations") != null)
            {
                _wizard.FindSummaryItem("operations").Values.Clear();
            }
            foreach (object item in lstOperations.SelectedItems)
            {
                WizardControlImageOperation operation = item as WizardControlImageOperation;
                if (operation != null)
                {
                    _wizard.AddSummaryItem("operations", operation.DisplayName);
                }
            }

            // A target step is added when the wizard holds its own project with any pages, or when
            // it holds neither project nor settings and the current project has pages.
            if (_wizard.Project != null)
            {
                if (_wizard.Project.Pages.Count > 0)
                {
                    _wizard.AddOperationTarget();
                }
            }
            else if (_wizard.Settings == null)
            {
                if (Project.Current != null)
                {
                    if (Project.Current.Pages.Count > 0)
                    {
                        _wizard.AddOperationTarget();
                    }
                }
            }

            return true;
        }

        public override bool IsValid()
        {
            return allowEmptySelection ? true : lstOperations.SelectedItem != null;
        }

        public override bool Validate()
        {
            // The wizard's own project takes precedence over Project.Current.
            Project project = _wizard.Project ?? Project.Current;
            if (project == null)
            {
                return false;
            }
            // Options are saved before the selection check, so they are stored even when Validate
            // then fails.
            SaveOptions();
            if (lstOperations.SelectedItem == null)
            {
                return false;
            }

            // Search order: the wizard's settings, then the first OperationStackSettings in the
            // project's operations, then a new instance whose Parent is set to the project's
            // operations.
            OperationStackSettings settings = _wizard.Settings as OperationStackSettings;
            if (settings == null)
            {
                foreach (Settings setting in project.Operations)
                {
                    if (setting is OperationStackSettings)
                    {
                        settings = setting as OperationStackSettings;
                        break;
                    }
                }
                if (settings == null)
                {
                    settings = PluginManager.GetFactory("ImageProcessing").CreateSettings() as OperationStackSettings;
                    settings.Parent = project.Operations;
                }
            }

            // Each selected item adds its own entry, so calling Validate twice adds the entries
            // twice.
            foreach (object item in lstOperations.SelectedItems)
            {
                WizardControlImageOperation operation = item as WizardControlImageOperation;

                if (operation.Code.Equals("ContrastBrightness", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("ContrastBrightness", true);
                }

                if (operation.Code.Equals("Crop", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("Crop", true);
                }

                if (operation.Code.Equals("Negative", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("Negative", true);
                }

                if (operation.Code.Equals("Binarize", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("Binarize", true);
                }

                if (operation.Code.Equals("Grayscale", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The stack key is spelled Greyscale, unlike the Grayscale code.
                    settings.Stack.Add("Greyscale", true);
                }

                // The case-insensitive comparison lets ColorDropOut match the ColorDropout code;
                // the stack key is ColorDrop.
                if (operation.Code.Equals("ColorDropOut", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("ColorDrop", true);
                }

                if (operation.Code.Equals("AutoRotate", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("AutoRotate", true);
                }

                if (operation.Code.Equals("Rotate90", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Rotations go through AddRotation with the angle in degrees instead of a
                    // named stack entry.
                    settings.AddRotation(90);
                }

                if (operation.Code.Equals("Rotate180", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.AddRotation(180);
                }

                if (operation.Code.Equals("Rotate270", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.AddRotation(270);
                }

                if (operation.Code.Equals("Deskew", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("Deskew", true);
                }

                if (operation.Code.Equals("Despeckle", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("Despeckle", true);
                }

                if (operation.Code.Equals("LineRemoval", StringComparison.InvariantCultureIgnoreCase))
                {
                    // AddLineRemoval takes two flags: LineRemoval passes both true,
                    // LineRemovalVertical passes true then false, and LineRemovalHorizontal passes
                    // false then true.
                    settings.AddLineRemoval(true, true);
                }

                if (operation.Code.Equals("LineRemovalVertical", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.AddLineRemoval(true, false);
                }

                if (operation.Code.Equals("LineRemovalHorizontal", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.AddLineRemoval(false, true);
                }

                if (operation.Code.Equals("BlackBorderRemoval", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("BlackBorderRemoval", true);
                }

                if (operation.Code.Equals("PunchHoleRemoval", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("PunchHoleRemoval", true);
                }

                if (operation.Code.Equals("DitherRemoval", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("DitherRemoval", true);
                }

                if (operation.Code.Equals("Stamp", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("Stamp", true);
                }

                if (operation.Code.Equals("StampImage", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("StampImage", true);
                }

                if (operation.Code.Equals("StampBarcode", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("StampBarcode", true);
                }

                if (operation.Code.Equals("Downscale", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("Downscale", true);
                }

                if (operation.Code.Equals("Perspective", StringComparison.InvariantCultureIgnoreCase))
                {
                    settings.Stack.Add("Perspective", true);
                }
            }

            // The settings are stored on the wizard only when it had none; with fewer than two
            // pages they are also parented to the project's operations and, from the designer,
            // shown and selected in the project tree.
            if (_wizard.Settings == null)
            {
                _wizard.Settings = settings;
                if (project.Pages.Count < 2)
                {
                    if (_wizard.Settings.Parent != project.Operations)
                    {
                        _wizard.Settings.Parent = project.Operations;
                    }
                    if (_wizard.FromDesigner)
                    {
                        DesignerHelper.ProjectTree.Tree.ExpandItem(project.Operations);
                        DesignerHelper.ProjectTree.Tree.SelectItem(_wizard.Settings);
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// One list entry: a code for matching and storage, plus a key for the localized display name.
    /// </summary>
    public class WizardControlImageOperation
    {
        private string textKey;

        public string Code
        {
            get;
            private set;
        }
        /// <summary>
        /// Looks up the text on every read; the value returned is whatever TryGetString writes into
        /// its out argument.
        /// </summary>
        public string DisplayName
        {
            get
            {
                string text = textKey;
                WPFLocalizeExtension.Engine.LocalizeDictionary.TryGetString(textKey, out text);
                return text;
            }
        }
        /// <summary>
        /// Every operation shows the same application resource, which is looked up on each read and
        /// is null if it is missing or is not a BitmapImage.
        /// </summary>
        public BitmapImage Icon
        {
            get
            {
                return Application.Current.TryFindResource("OperationGreenImage") as BitmapImage;
            }
        }

        public WizardControlImageOperation(string code, string textKey)
        {
            Code = code;
            this.textKey = textKey;
        }
    }
}
