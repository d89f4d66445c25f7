/*
 * Presents a Project as a fixed tree node with no context menu, labelled with the localized
 * "Properties" text and a resource icon. Name, Path, IconString and Description read and write
 * straight through to the parent project, so the node keeps no state of its own. Only Name and
 * Path raise change notifications.
 */
using System.Windows;
using System.Windows.Media;
using IPSxCore;
using WPFLocalizeExtension.Engine;

// ReSharper disable once CheckNamespace
namespace SydaDor
{
    public class ProjectProperties : HierarchicalData
    {
        public override string DisplayName
        {
            get { return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Properties"); }
            // Assignments are ignored, so the label always comes from the localization dictionary.
            set { }
        }

        public override ImageSource Icon
        {
            // TryFindResource yields null when the resource is absent, so the icon is then null
            // instead of an exception being thrown.
            get { return Application.Current.TryFindResource("PropertiesImage") as ImageSource; }
        }

        public override bool IsMovable
        {
            get { return false; }
        }

        public override bool HasContextMenu
        {
            get { return false; }
        }

        /// <summary>
        /// The project becomes Parent, and the property accessors below read from and write to it.
        /// </summary>
        public ProjectProperties(Project parent)
        {
            Parent = parent;
        }

        public string Name
        {
            get { return Parent.DisplayName; }
            set
            {
                Parent.DisplayName = value;
                OnPropertyChanged("Name");
            }
        }

        public string Path
        {
            get { return (Parent as Project).FilePath; }
            set
            {
                (Parent as Project).FilePath = value;
                OnPropertyChanged("Path");
            }
        }

        public string IconString
        {
            get { return (Parent as Project).IconString; }
            set { (Parent as Project).IconString = value; }
        }

        public string Description
        {
            get { return (Parent as Project).Description; }
            set { (Parent as Project).Description = value; }
        }
    }
}
