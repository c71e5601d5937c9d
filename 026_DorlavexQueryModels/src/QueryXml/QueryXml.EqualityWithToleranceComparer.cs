using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.QueryModels
{
    public partial class QueryXml
    {
        /// <summary>
        /// What a comparison of queries may overlook. None and ExactMatch overlook nothing.
        /// </summary>
        [Flags]
        public enum ComparisonTolerance
        {
            None = 0,
            ExactMatch = None,
            /// <summary>
            /// The favourite details (ID, name, notes) the query was published with.
            /// </summary>
            IgnorePublishVersion = 1,
            /// <summary>
            /// The headers the user gave custom columns.
            /// </summary>
            IgnoreColumnAliases = 2
        }

        /// <summary>
        /// Compares queries, columns and criteria, overlooking what the tolerance allows.
        /// </summary>
        public class EqualityWithToleranceComparer<T> where T : class
        {
            public EqualityWithToleranceComparer(ComparisonTolerance tolerance)
            {
                Tolerance = tolerance;
            }

            protected ComparisonTolerance Tolerance { get; }

            public bool Equals(T x, T y) => Equals(x, y, Tolerance);

            public static bool Equals(T x, T y, ComparisonTolerance tolerance)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (x == null || y == null)
                {
                    return false;
                }

                switch (x)
                {
                    case QueryXml query:
                        return query.Equals(y as QueryXml, tolerance);
                    case Column column:
                        return column.Equals(y as Column, tolerance);
                    default:
                        return x.Equals(y);
                }
            }

            /// <summary>
            /// Lists are equal when they hold equal items in the same order; two null lists are
            /// equal.
            /// </summary>
            public static bool Equals(IList<T> x, IList<T> y, ComparisonTolerance tolerance)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (x == null || y == null || x.Count != y.Count)
                {
                    return false;
                }

                return x.Zip(y, (a, b) => Equals(a, b, tolerance)).All(equal => equal);
            }
        }

        /// <summary>
        /// Compares the queries as written to XML; IgnorePublishVersion leaves the favourite
        /// details out and IgnoreColumnAliases the custom column headers.
        /// </summary>
        public bool Equals(QueryXml other, ComparisonTolerance tolerance)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return ComparableXml(tolerance) == other.ComparableXml(tolerance);
        }

        private string ComparableXml(ComparisonTolerance tolerance)
        {
            if (tolerance == ComparisonTolerance.None)
            {
                return ToString(false);
            }

            var copy = Clone();
            if (tolerance.HasFlag(ComparisonTolerance.IgnorePublishVersion))
            {
                copy.Fave = null;
            }

            if (tolerance.HasFlag(ComparisonTolerance.IgnoreColumnAliases))
            {
                copy.Columns.ForEach(column => column.Header = null);
            }

            return copy.ToString(false);
        }
    }
}
