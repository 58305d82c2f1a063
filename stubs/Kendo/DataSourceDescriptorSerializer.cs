// Stand-in for the outside grid data library: reads a "~"-separated list of descriptors from the grid's URL form.

using System;
using System.Collections.Generic;
using Kendo.Mvc;

namespace Kendo.Mvc.Infrastructure
{
    public static class DataSourceDescriptorSerializer
    {
        /// <summary>
        /// Reads "a-asc~b-desc" into one descriptor per part; an empty string gives an empty list.
        /// </summary>
        public static IList<T> Deserialize<T>(string from) where T : IDescriptor, new()
        {
            var result = new List<T>();
            if (string.IsNullOrWhiteSpace(from))
            {
                return result;
            }

            foreach (string part in from.Split('~', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var descriptor = new T();
                descriptor.Deserialize(part);
                result.Add(descriptor);
            }

            return result;
        }
    }
}
