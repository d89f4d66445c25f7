using System;

namespace TorroVan.SDK.Tools
{
    /// <summary>
    /// Builder of object search criteria.
    /// </summary>
    [Obsolete("Use TorroVan.Tools.DCObjectQueryBuilder of the API.")]
    public class DCObjectQueryBuilder : TorroVan.Tools.DCObjectQueryBuilder
    {
    }
}
