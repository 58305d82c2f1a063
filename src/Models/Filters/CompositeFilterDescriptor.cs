/*
 * Groups several filter descriptors under one string that says how they combine.
 */
using System.Collections.Generic;

namespace Fiddler.WebUi.Models.Filters
{
    public class CompositeFilterDescriptor
    {
        public string Logic { get; set; }
        public IEnumerable<FilterDescriptor> Filters { get; set; }
    }
}
