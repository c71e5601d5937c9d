/*
 * Returns the custom dimension names registered in the database metadata for one statement,
 * matched by StatementName as the dictionary key.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Databases
{
    internal class GetCustomDimensionsForStatement
        : IQueryHandler<GetCustomDimensionsForStatementQuery, IEnumerable<string>>
    {
        public IEnumerable<string> Handle(GetCustomDimensionsForStatementQuery query)
        {
            var hashSet = new HashSet<string>();
            foreach (var namesAndGlobalIds in query.DatabaseMetadata.AdditionalDimensionsDataForCustomStatement.Where(dictionary => dictionary.Key == query.StatementName).SelectMany(customDimension => customDimension.Value))
            {
                // Each name is added both raw and in its prefixed column form, so the result
                // matches a column in either form. An unknown statement name yields an empty set.
                hashSet.Add(namesAndGlobalIds.Name);
                hashSet.Add(AccountMappingPrefixHelper.PrefixedColumnName(namesAndGlobalIds.Name));
            }

            return hashSet;
        }
    }

    internal class GetCustomDimensionsForStatementQuery : IQuery<IEnumerable<string>>
    {
        internal DatabaseMetadata DatabaseMetadata { get; set; }

        internal string StatementName { get; set; }
    }
}
