/*
 * Rejects a query whose view dimension is set but is not one of the database's metadata
 * dimensions. Company and transaction queries, and queries with a null or empty dimension, are
 * never rejected.
 */
using System;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.QueryExecution.Validation
{
    // Checks that dimension specified exists in the database.
    internal class DimensionExistsValidation : IValidation
    {
        public DimensionExistsValidation(DatabaseMetadata databaseMetadata)
        {
            DatabaseMetadata = databaseMetadata ?? throw new ArgumentNullException(nameof(databaseMetadata));
        }

        DatabaseMetadata DatabaseMetadata { get; }

        public void ApplyTo(QueryXml queryXml)
        {
            // All four conditions must hold for it to throw. For example, a plain query on
            // "Region" throws when no metadata dimension is named "Region", and passes when the
            // dimension is empty.
            if (!queryXml.IsCompany() &&
                !queryXml.IsTransaction() &&
                !DatabaseMetadata.Dimensions.Any(_ => _.Name == queryXml.View.Dimension) &&
                !string.IsNullOrEmpty(queryXml.View.Dimension)
                )
            {
                throw new Exception("Dimension does not exist.");
            }

        }
    }
}
