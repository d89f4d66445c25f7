using System.Windows;
using System.Windows.Media;

namespace RenvaVel
{
    /// <summary>One entry of a wizard's choice page: the name the wizard acts on, its label and image.</summary>
    public class WizardChoice
    {
        public WizardChoice(string name, string label, string imageName)
        {
            Name = name;
            Label = label;
            ImageName = imageName;
        }

        public string Name { get; private set; }

        public string Label { get; private set; }

        public string ImageName { get; private set; }

        /// <summary>The application resource named by ImageName, null when there is none.</summary>
        public ImageSource Image
        {
            get { return Application.Current?.TryFindResource(ImageName) as ImageSource; }
        }

        public override string ToString()
        {
            return Label;
        }
    }
}
