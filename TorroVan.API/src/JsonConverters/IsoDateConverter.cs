using Newtonsoft.Json.Converters;

namespace TorroVan.JsonConverters
{
    /// <summary>
    /// Iso date converter.
    /// </summary>
    public class IsoDateConverter : IsoDateTimeConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:TorroVan.JsonConverters.IsoDateConverter"/> class.
        /// </summary>
        public IsoDateConverter()
        {
            // Only the date is written and read, so any time of day is dropped.
            DateTimeFormat = "yyyy-MM-dd";
        }
    }
}
