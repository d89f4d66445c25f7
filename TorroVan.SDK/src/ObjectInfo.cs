using TorroVan.Messages;

namespace TorroVan.SDK
{
    /// <summary>
    /// An object of the database as the collections hand it out: its information and the
    /// context it was read through.
    /// </summary>
    public class ObjectInfo
    {
        public ObjectInfo(Context parentContext, MDCObjectInfo info)
        {
            this.ParentContext = parentContext;
            this.Info = info;
        }

        public Context ParentContext { get; private set; }

        public MDCObjectInfo Info { get; private set; }
    }
}
