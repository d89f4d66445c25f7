// Namespaces the files import that hold no type of this library.
namespace TorroVan.Metadata { }
namespace TorroVan.Extensions { }
namespace TorroVan.SDK.Messages { }
