using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace IPSxCore
{
    /// <summary>
    /// The value lists (data sources) of the open project, by name: the project registers each
    /// data source's settings when it loads, connector plug-ins register their own lists, and the
    /// field editor offers the names.
    /// </summary>
    public class DataSourceContext
    {
        private static DataSourceContext _instance;
        private readonly Dictionary<string, Settings> _providers = new Dictionary<string, Settings>();

        public static DataSourceContext Instance => _instance ?? (_instance = new DataSourceContext());

        /// <summary>The registered names, in registration order.</summary>
        public ObservableCollection<string> DataSources { get; } = new ObservableCollection<string>();

        /// <summary>What evaluates the expressions of the lists' parameters; dropped when the project closes.</summary>
        public object ExpressionHelper { get; set; }

        /// <summary>Registers (or replaces) the settings providing the list name.</summary>
        public void Register(string name, Settings provider)
        {
            if (string.IsNullOrEmpty(name))
                return;
            if (!_providers.ContainsKey(name))
                DataSources.Add(name);
            _providers[name] = provider;
        }

        public void Clear()
        {
            _providers.Clear();
            DataSources.Clear();
        }

        /// <summary>
        /// The values of the list registered as name, as its settings' GetValues gives them (a
        /// data source's labels of its label:key rows); null when no settings giving values are
        /// registered under name.
        /// </summary>
        public IEnumerable<string> GetValues(string name)
        {
            return name != null && _providers.TryGetValue(name, out var provider) ? (provider as IDataSourceProvider)?.GetValues(name) as IEnumerable<string> : null;
        }
    }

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
}
