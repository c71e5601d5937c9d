/*
 * Keeps at most one scalar per SqlName; adding a scalar whose name is already present keeps the
 * first one and drops the new one.
 */
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars
{
    class ScalarCollection
    {
        /// <summary>
        /// Live view of the stored values.
        /// </summary>
        internal ICollection<Scalar> Scalars
        {
            get { return UniqueScalars.Values; }
        }

        internal void AddScalarIfNotPresent(Scalar scalar)
        {
            string sqlName = scalar.SqlName;

            if (!UniqueScalars.ContainsKey(sqlName))
            {
                UniqueScalars.Add(sqlName, scalar);
            }
        }

        private IDictionary<string, Scalar> UniqueScalars { get; } = new Dictionary<string, Scalar>();
    }
}
