/*
 * Describes one filter condition as a field, an operator, a value and an optional case setting.
 */
namespace Fiddler.WebUi.Models.Filters
{
    public class FilterDescriptor
    {
        public string Field { get; set; }
        public string Operator { get; set; }
        public object Value { get; set; }
        public bool? IgnoreCase { get; set; }
    }
}
