/*
 * Input for GetFormattingForConcatenatedProperties: the query whose view dimension sets the
 * property count, and the formatting list to realign.
 */
using System.Collections.Generic;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult.PropertyConcatenation
{
    public class GetFormattingForConcatenatedPropertiesQuery : IQuery<List<string>>
    {
        public QueryXml Query { get; set; }

        public List<string> CurrentFormatting { get; set; }
    }
}
