using System.Collections.Generic;
using IPSxCore;

namespace DraneTia
{
    /// <summary>The values of a list, in the order the source gave them.</summary>
    public class DataSourceValuesProvider : List<string>, IDataSourceValuesProvider
    {
    }
}
