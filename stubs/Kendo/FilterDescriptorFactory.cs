// Stand-in for the outside grid data library: parses the grid's URL filter syntax,
// e.g. "host~eq~'example.com'~and~code~gte~400".

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Kendo.Mvc.Infrastructure
{
    public static class FilterDescriptorFactory
    {
        private static readonly Dictionary<string, FilterOperator> operators =
            new Dictionary<string, FilterOperator>(StringComparer.OrdinalIgnoreCase)
            {
                { "eq", FilterOperator.IsEqualTo },
                { "neq", FilterOperator.IsNotEqualTo },
                { "lt", FilterOperator.IsLessThan },
                { "lte", FilterOperator.IsLessThanOrEqualTo },
                { "gt", FilterOperator.IsGreaterThan },
                { "gte", FilterOperator.IsGreaterThanOrEqualTo },
                { "contains", FilterOperator.Contains },
                { "doesnotcontain", FilterOperator.DoesNotContain },
                { "startswith", FilterOperator.StartsWith },
                { "endswith", FilterOperator.EndsWith },
                { "isnull", FilterOperator.IsNull },
                { "isnotnull", FilterOperator.IsNotNull },
                { "isempty", FilterOperator.IsEmpty },
                { "isnotempty", FilterOperator.IsNotEmpty },
                { "isnullorempty", FilterOperator.IsNullOrEmpty },
                { "isnotnullorempty", FilterOperator.IsNotNullOrEmpty }
            };

        /// <summary>
        /// Parses "field~operator~value" terms joined by "~and~" or "~or~" (not both) into one descriptor:
        /// the single filter, or a group of all of them. A value is a single-quoted text (two quotes stand
        /// for one) or a number. An empty input gives an empty list; malformed input throws
        /// <see cref="FormatException"/>.
        /// </summary>
        public static IList<IFilterDescriptor> Create(string input)
        {
            var result = new List<IFilterDescriptor>();
            if (string.IsNullOrWhiteSpace(input))
            {
                return result;
            }

            // The joiners are kept at the odd indexes.
            string[] parts = Regex.Split(input, "~(and|or)~", RegexOptions.IgnoreCase);
            var group = new CompositeFilterDescriptor();
            for (int i = 0; i < parts.Length; i += 2)
            {
                string[] term = parts[i].Split('~', 3);
                if (term.Length != 3 || !operators.TryGetValue(term[1], out FilterOperator filterOperator))
                {
                    throw new FormatException($"The filter term '{parts[i]}' is not field~operator~value.");
                }

                if (i > 1 && !parts[i - 1].Equals(parts[1], StringComparison.OrdinalIgnoreCase))
                {
                    throw new FormatException("A filter joins its terms with either 'and' or 'or'.");
                }

                group.FilterDescriptors.Add(new FilterDescriptor { Member = term[0], Operator = filterOperator, Value = ParseValue(term[2]) });
            }

            group.LogicalOperator = parts.Length > 1 ? Enum.Parse<FilterCompositionLogicalOperator>(parts[1], true) : default;
            result.Add(group.FilterDescriptors.Count == 1 ? group.FilterDescriptors[0] : group);
            return result;
        }

        private static object ParseValue(string value)
        {
            if (value.Length > 1 && value[0] == '\'' && value[^1] == '\'')
            {
                return value[1..^1].Replace("''", "'");
            }

            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number)
                ? (object)number
                : double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
