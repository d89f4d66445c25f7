using RenvaVel;

namespace IPSxDesigner
{
    public partial class WizardControl
    {
        /// <summary>Lets a page splice in the page that follows it (the choice page's flows).</summary>
        public void InsertStep(WizardPageControl control, string babl)
        {
            InsertPage(control, babl);
        }
    }
}
