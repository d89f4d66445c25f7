// Namespaces the files import that hold no type of this library.
namespace TorroVan.PropertyLogic { }
namespace TorroVan.Persistence { }
namespace TorroVan.Persistence.Security { }
namespace TorroVan.Schema { }
namespace TorroVan.Metadata { }
