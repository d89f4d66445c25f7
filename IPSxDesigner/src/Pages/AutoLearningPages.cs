using System.Linq;
using System.Windows.Controls;
using IPSxCore;
using IDRSNET;
using WPFLocalizeExtension.Engine;

namespace IPSxDesigner
{
    /// <summary>
    /// What a scan with auto-learning found (the session summary) and the folder it went to.
    /// </summary>
    public class AutoLearningContext
    {
        public AutoLearningContext(Summary summary, Node storage)
        {
            Summary = summary;
            Storage = storage;
        }

        public Summary Summary { get; }
        public Node Storage { get; }
    }

    /// <summary>
    /// Base of the auto-learning pages: a question and a check box; when checked, Validate adds
    /// the operation the page is about to the project (the barcode and patch-code pages: a zone
    /// at what was found and the separation on it).
    /// </summary>
    public abstract class AutoLearningControl : RenvaVel.WizardPageControl
    {
        protected readonly AutoLearningContext Context;
        private readonly CheckBox _accept;

        protected AutoLearningControl(AutoLearningContext context, string textKey)
        {
            Context = context;
            _accept = new CheckBox { Content = LocalizeDictionary.GetString(textKey), IsChecked = true };
            Content = _accept;
        }

        protected abstract string Operation { get; }

        public override bool Validate()
        {
            if (_accept.IsChecked != true) return true;
            var project = SydaDor.Project.Current;
            if (project == null) return true;
            project.Operations.IsEnabled = true;
            Add(project);
            return true;
        }

        /// <summary>
        /// Adds the operation to the project, or enables the one it has.
        /// </summary>
        protected virtual void Add(SydaDor.Project project)
        {
            if (project.Operations.FirstOrDefault(s => s.Name == Operation) is Settings existing)
                existing.IsEnabled = true;
            else
            {
                var settings = PluginManager.CreateSettings(Operation);
                if (settings != null) settings.Parent = project.Operations;
            }
        }

        /// <summary>
        /// A zone of the given kind at the detected rectangle (1/100 inch) separates the project's
        /// documents, as the wizard's separation based on a zone makes it.
        /// </summary>
        protected static void AddSeparation(SydaDor.Project project, string kind, IpsRect rect, BcrSettings bcrSettings)
        {
            IdrsZone.ZoneNames.TryParse(kind, out var type);
            var zone = new Zone { Type = type, BoundingRect = rect, BcrSettings = bcrSettings, IsTemporary = true };
            WizardControl.AddSeparationBasedOnZone(project, zone, project.Documents.FirstOrDefault() ?? new SydaDor.DocumentDefinition(project.Documents));
        }
    }

    public class AutoLearningBinarizeControl : AutoLearningControl
    {
        public AutoLearningBinarizeControl(AutoLearningContext context) : base(context, "WizardAutoLearningBinarize") { }
        protected override string Operation => "Binarize";
    }

    public class AutoLearningAutoRotateControl : AutoLearningControl
    {
        public AutoLearningAutoRotateControl(AutoLearningContext context) : base(context, "WizardAutoLearningAutoRotate") { }
        protected override string Operation => "AutoRotate";
    }

    public class AutoLearningRotationControl : AutoLearningControl
    {
        public AutoLearningRotationControl(AutoLearningContext context) : base(context, "WizardAutoLearningRotation") { }
        protected override string Operation => "Rotate";
    }

    public class AutoLearningBlankPageControl : AutoLearningControl
    {
        public AutoLearningBlankPageControl(AutoLearningContext context, int pageIndex) : base(context, "WizardAutoDetectionBlankPage")
        {
            PageIndex = pageIndex;
        }
        public int PageIndex { get; }
        protected override string Operation => "ExtractBlank";
    }

    public class AutoLearningPatchCodeControl : AutoLearningControl
    {
        public AutoLearningPatchCodeControl(AutoLearningContext context, int code, int pageIndex, int index, IpsRect rect)
            : base(context, "WizardAutoDetectionPatchCode")
        {
            Code = code;
            PageIndex = pageIndex;
            Index = index;
            Rect = rect;
        }
        public int Code { get; }
        public int PageIndex { get; }
        public int Index { get; }
        public IpsRect Rect { get; }
        protected override string Operation => "ExtractData";
        protected override void Add(SydaDor.Project project) => AddSeparation(project, "Patch", Rect, new BcrSettings { Patch = (IdrsPatch.Patch)Code });
    }

    public class AutoLearningBarcodeControl : AutoLearningControl
    {
        public AutoLearningBarcodeControl(AutoLearningContext context, BarcodeType type, int pageIndex, int index, IpsRect rect)
            : base(context, "WizardAutoDetectionBarcode")
        {
            Type = type;
            PageIndex = pageIndex;
            Index = index;
            Rect = rect;
        }
        public BarcodeType Type { get; }
        public int PageIndex { get; }
        public int Index { get; }
        public IpsRect Rect { get; }
        protected override string Operation => "ExtractData";
        protected override void Add(SydaDor.Project project) => AddSeparation(project, "BarCode", Rect, new BcrSettings(Type));
    }
}
