// Stand-in for the outside grid data library: the grid's request (paging, sorts, filters) and its result.

using System.Collections.Generic;
using Kendo.Mvc;

namespace Kendo.Mvc.UI
{
    public class DataSourceRequest
    {
        public int Page { get; set; }

        public int PageSize { get; set; }

        public IList<SortDescriptor> Sorts { get; set; } = new List<SortDescriptor>();

        public IList<IFilterDescriptor> Filters { get; set; } = new List<IFilterDescriptor>();
    }

    public class DataSourceResult
    {
    }

    /// <summary>
    /// Names of the query string parameters that carry the grid's state.
    /// </summary>
    public static class DataSourceRequestUrlParameters
    {
        public const string Sort = "sort";
        public const string Filter = "filter";
    }
}
