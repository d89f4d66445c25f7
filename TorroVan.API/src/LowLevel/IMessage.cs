namespace TorroVan.LowLevel
{
    /// <summary>
    /// Marker of the messages exchanged with the server (bodies, path and query arguments).
    /// </summary>
    public interface IMessage
    {
    }
}
