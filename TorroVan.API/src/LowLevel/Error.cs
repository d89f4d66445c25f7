namespace TorroVan.LowLevel
{
    /// <summary>
    /// An error reported by the server: its message and details.
    /// </summary>
    public class Error
    {
        public Error(string message, string details)
        {
            this.Message = message;
            this.Details = details;
        }

        public string Message { get; set; }
        public string Details { get; set; }
    }
}
