/*
 * Builds a map from each balance sheet statement's name to the names of its details that are
 * flagged as groups, kept in detail order.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Databases.FSCustomStatements
{
    public class GetBalanceSheetGroupNamesQuery : IQuery<IDictionary<string,IList<string>>>
    {
        public IEnumerable<StatementWithDetails> BalanceSheetStatements { get; set;}
    }

    public class GetBalanceSheetGroupNames : IQueryHandler<GetBalanceSheetGroupNamesQuery, IDictionary<string, IList<string>>>
    {
        public IDictionary<string, IList<string>> Handle(GetBalanceSheetGroupNamesQuery query)
        {
            var groupNames = new Dictionary<string, IList<string>>();
            foreach (var stmt in query.BalanceSheetStatements)
            {
                var statementGroupNames =
                    stmt.Details.Where(detail => detail.IsGroup).Select(group => @group.Name).ToList();
                // Dictionary.Add throws if two statements share a name. A statement with no group
                // details maps to an empty list.
                groupNames.Add(stmt.Name, statementGroupNames);
            }
            return groupNames;
        }
    }
}
