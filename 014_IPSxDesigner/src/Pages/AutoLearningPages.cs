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
    /// the operation the page is about to the project.
    /// </summary>
    public abstract class AutoLearningControl : RenvaVel.WizardPageControl
    {
        protected readonly AutoLearningContext Context;
        private readonly CheckBox _accept;

        protected AutoLearningControl(AutoLearningContext context, string babl)
        {
            Context = context;
            _accept = new CheckBox { Content = Babl.GetString(babl), IsChecked = true };
            Content = _accept;
        }

        protected abstract string Operation { get; }

        public override bool Validate()
        {
            if (_accept.IsChecked != true) return true;
            var project = SydaDor.Project.Current;
            if (project == null) return true;
            project.Operations.IsEnabled = true;
            if (project.Operations.FirstOrDefault(s => s.Name == Operation) is Settings existing)
                existing.IsEnabled = true;
            else
            {
                var settings = PluginManager.CreateSettings(Operation);
                if (settings != null) settings.Parent = project.Operations;
            }
            return true;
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
    }
}
