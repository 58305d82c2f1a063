/*
 * Holds the request-header and response-header filters, both empty arrays by default, plus a
 * per-source dictionary field that starts as null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Fiddler.WebUi.Models.Filters
{
    public class AdvancedFilters
    {
        public Dictionary<string, AdvancedFilters> FiltersPerSource;
        public HeaderFilter[] RequestHeadersFilters { get; set; } = new HeaderFilter[0];
        public HeaderFilter[] ResponseHeadersFilters { get; set; } = new HeaderFilter[0];
    }
}
