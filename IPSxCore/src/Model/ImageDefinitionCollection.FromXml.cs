namespace IPSxCore
{
    using System.Xml;

    public sealed partial class ImageDefinitionCollection
    {
        /// <summary>
        /// The sample images of a project ("Samples" in the tree), read from their XML when one is
        /// given. The collection's error flag follows its images.
        /// </summary>
        public ImageDefinitionCollection(XmlReader xml, IHierarchicalData hierarchicalParent = null)
        {
            _displayName = "Samples";
            Parent = hierarchicalParent;
            CollectionChanged += ImageDefinitionCollection_CollectionChanged;
            if (xml != null)
                Read(xml);
        }
    }
}
