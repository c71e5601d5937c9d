/*
 * Realigns formatting after property columns collapse into Code: the entries for the N
 * view-dimension properties are dropped and one empty entry is put first, so with two properties
 * [a, b, c, d] becomes ["", c, d].
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult.PropertyConcatenation
{
    public class GetFormattingForConcatenatedProperties : IQueryHandler
        <GetFormattingForConcatenatedPropertiesQuery, List<string>>
    {
        public List<string> Handle(GetFormattingForConcatenatedPropertiesQuery query)
        {
            var propertyColumns = query.Query.Properties(query.Query.View.Dimension);
            var formattingColumns = query.CurrentFormatting.Skip(propertyColumns.Count).ToList();
            var newFormattings = new List<string> { string.Empty };
            newFormattings.AddRange(formattingColumns);
            return newFormattings;
        }
    }
}
