/*
 * Pairs a header name with the value a header filter uses.
 */
using System.ComponentModel.DataAnnotations;

namespace Fiddler.WebUi.Models.Filters
{
    public class HeaderFilter
    {
        public string HeaderName { get; set; }
        public string Value { get; set; }
    }
}
