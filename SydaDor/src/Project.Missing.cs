using System;
using System.IO;
using System.Xml;
using IPSxCore;

namespace SydaDor
{
    /// <summary>The members of Project that its halves call and none of them declares.</summary>
    public partial class Project
    {
        private readonly System.Collections.ObjectModel.ObservableCollection<object> _children = new System.Collections.ObjectModel.ObservableCollection<object>();

        /// <summary>The project's sections (fields, types, outputs...), which join it as their parent.</summary>
        public override System.Collections.IList Children => _children;

        /// <summary>
        /// Writes the project file (FilePath), under another name or guid when given. With touch
        /// the modification date and user become now and the current user.
        /// </summary>
        public void Save(string alternateName, string alternateGuid, bool touch)
        {
            if (touch)
            {
                ModificationDateTime = DateTime.UtcNow;
                ModificationUser = UserData.Current.UserName;
            }
            FileIO.PrepareWrite(FilePath, CopyFlags.CreatePath | CopyFlags.Overwrite, 0);
            using (var xml = XmlWriter.Create(FilePath, IPSxCore.Extensions.Xml.Settings))
                Write(xml, alternateName, alternateGuid);
            TakeFootprint();
        }

        /// <summary>The project stamps its images (a stamp position is chosen in its image operations).</summary>
        public bool EnableStamp => !string.IsNullOrEmpty(ImageOperations?.StampPosition) && ImageOperations.StampPosition != "None";

        /// <summary>Registers the project's data sources (emptying the list first with clear).</summary>
        public void UpdateDataSources(bool clear)
        {
            var context = DataSourceContext.Instance;
            if (clear)
                context.Clear();
            if (DataSourceTypes == null)
                return;
            foreach (DataSourceType dataSource in DataSourceTypes)
            {
                if (dataSource.Settings != null)
                    context.Register(dataSource.DisplayName, dataSource.Settings);
            }
        }
    }
}
