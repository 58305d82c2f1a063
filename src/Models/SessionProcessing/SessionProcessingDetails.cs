/*
 * Collects the state for processing a session list: grid filters and sorting, nested header
 * filters, a search and a client-side state string. Only AdvancedFilters and HeaderFilter are
 * marked for MessagePack.
 */
using System.Collections.Generic;
using FiddlerBackend.Contracts;
using Kendo.Mvc;
using Kendo.Mvc.Infrastructure;
using MessagePack;

namespace Fiddler.WebUi.Models.SessionProcessing
{   
    [MessagePackObject()]
    public class AdvancedFilters
    {
        /// <summary>
        /// A field with no initializer, so it is null unless assigned, unlike the two header
        /// arrays, which start empty; each entry nests another AdvancedFilters under a string key.
        /// </summary>
        [Key("filtersPerSource")]
        public Dictionary<string, AdvancedFilters> FiltersPerSource;
        
        [Key("requestHeadersFilters")] 
        public HeaderFilter[] RequestHeadersFilters { get; set; } = new HeaderFilter[0];
        
        [Key("responseHeadersFilters")]
        public HeaderFilter[] ResponseHeadersFilters { get; set; } = new HeaderFilter[0];
    }
    
    [MessagePackObject()]
    public class HeaderFilter
    {
        [Key("headerName")]
        public string HeaderName { get; set; }
        
        [Key("value")]
        public string Value { get; set; }
    }

    public class SessionsProcessingDetails
    {
        public string ClientSideState = "'undefined'";
        public IList<IFilterDescriptor> GridFilters = new List<IFilterDescriptor>();
        public IList<SortDescriptor> GridSorting = new List<SortDescriptor>();
        public AdvancedFilters AdvancedFilters = new AdvancedFilters();
        public Search Search = new Search();
    }
}
