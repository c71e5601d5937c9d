using System;
using System.Collections.Generic;

namespace Shared.Sql
{
    /// <summary>
    /// Two indexes are the same when they have the same name on the same schema and object.
    /// </summary>
    public class IndexNameAndObjectEqualityComparer : IEqualityComparer<IndexInformation>
    {
        public bool Equals(IndexInformation x, IndexInformation y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return string.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(x.ObjectSchema, y.ObjectSchema, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(x.ObjectName, y.ObjectName, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(IndexInformation obj)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name ?? string.Empty);
        }
    }
}
