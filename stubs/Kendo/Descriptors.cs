// Stand-in for the outside grid data library: the filter and sort descriptors of a grid request.

using System.Collections.Generic;
using System.ComponentModel;

namespace Kendo.Mvc
{
    /// <summary>
    /// A descriptor that can be read from its URL form.
    /// </summary>
    public interface IDescriptor
    {
        void Deserialize(string source);
    }

    /// <summary>
    /// A single filter or a group of filters.
    /// </summary>
    public interface IFilterDescriptor
    {
    }

    public enum FilterOperator
    {
        IsEqualTo,
        IsNotEqualTo,
        IsLessThan,
        IsLessThanOrEqualTo,
        IsGreaterThan,
        IsGreaterThanOrEqualTo,
        Contains,
        DoesNotContain,
        StartsWith,
        EndsWith,
        IsNull,
        IsNotNull,
        IsEmpty,
        IsNotEmpty,
        IsNullOrEmpty,
        IsNotNullOrEmpty
    }

    public enum FilterCompositionLogicalOperator
    {
        And,
        Or
    }

    /// <summary>
    /// Compares one member of an item with a value.
    /// </summary>
    public class FilterDescriptor : IFilterDescriptor
    {
        public string Member { get; set; }

        public FilterOperator Operator { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// Joins its filters with one logical operator.
    /// </summary>
    public class CompositeFilterDescriptor : IFilterDescriptor
    {
        public FilterCompositionLogicalOperator LogicalOperator { get; set; }

        public IList<IFilterDescriptor> FilterDescriptors { get; set; } = new List<IFilterDescriptor>();
    }

    /// <summary>
    /// Orders by one member; its URL form is "member-asc" or "member-desc".
    /// </summary>
    public class SortDescriptor : IDescriptor
    {
        public string Member { get; set; }

        public ListSortDirection SortDirection { get; set; }

        public void Deserialize(string source)
        {
            int dash = source.LastIndexOf('-');
            if (dash < 0)
            {
                Member = source;
                SortDirection = ListSortDirection.Ascending;
                return;
            }

            Member = source.Substring(0, dash);
            SortDirection = source.Substring(dash + 1).Equals("desc", System.StringComparison.OrdinalIgnoreCase)
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;
        }
    }
}
