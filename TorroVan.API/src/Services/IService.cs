namespace TorroVan.Services
{
    /// <summary>
    /// Marker of the service contracts an IServiceFactory hands out.
    /// </summary>
    public interface IService
    {
    }
}
