using System.Collections.Generic;

namespace DraneTia
{
    /// <summary>Settings that give value lists (data sources) to index fields.</summary>
    public interface IDataSourceProvider
    {
        /// <summary>Registers the lists it gives in DataSourceContext.</summary>
        bool RegisterDataSources();

        IDataSourceValuesProvider GetValuesProvider(string parameter);

        /// <summary>The values of the list the parameter names.</summary>
        object GetValues(string parameter);
    }

    /// <summary>The values of one list.</summary>
    public interface IDataSourceValuesProvider : IEnumerable<string>
    {
        int Count { get; }
    }

    /// <summary>The values of a list, in the order the source gave them.</summary>
    public class DataSourceValuesProvider : List<string>, IDataSourceValuesProvider
    {
    }
}
