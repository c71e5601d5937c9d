/*
 * Two ConnectorParameterName values count as equal when their Value strings match under ordinal,
 * case-insensitive comparison, and hashing uses the same rule so names differing only in case
 * share a hash.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Connectors
{
    /// <summary>
    /// Comparer for Comparing the values of two ConnectorParameterName objects.
    /// </summary>
    public class ConnectorParameterNameComparer : IEqualityComparer<ConnectorParameterName>
    {
        public bool Equals(ConnectorParameterName x, ConnectorParameterName y)
        {
            return StringComparer.OrdinalIgnoreCase.Equals(x.Value, y.Value);
        }

        public int GetHashCode(ConnectorParameterName obj)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Value);
        }
    }
}
