/*
 * Compares an old and a new list of statement details, matching them by Identifier, and reports
 * which groups disappeared and which kept their identifier but changed name.
 */
using Shared.CQS;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FS.StatementStructure.AccountMappingUpdates
{
    public class GetStatementDetailDifferencesHandler : IQueryHandler<GetStatementDetailDifferencesQuery, GetStatementDetailDifferencesResponse>
    {
        public GetStatementDetailDifferencesResponse Handle(GetStatementDetailDifferencesQuery query)
        {
            // An old detail counts as deleted when no new detail shares its Identifier, and it is
            // reported by its old Name.
            var deletedGroups = new List<string>();
            foreach(var detail in query.OldDetails)
            {
                if (!query.NewDetails.Any(d => d.Identifier == detail.Identifier))
                {
                    deletedGroups.Add(detail.Name);
                }
            }

            var renamedGroups = new List<StatementDetailRename>();
            foreach(var oldDetail in query.OldDetails)
            {
                // Because matching is by Identifier, the same identifier with a new name is a
                // rename: old a:Cash and new a:Bank give Cash to Bank. SingleOrDefault throws if
                // two new details share an identifier.
                var newDetail = query.NewDetails.SingleOrDefault(d => d.Identifier == oldDetail.Identifier);
                if (newDetail != null && newDetail.Name != oldDetail.Name)
                {
                    renamedGroups.Add(new StatementDetailRename { From = oldDetail.Name, To = newDetail.Name });
                }
            }

            return new GetStatementDetailDifferencesResponse
            {
                DeletedGroups = deletedGroups,
                RenamedGroups = renamedGroups
            };
        }
    }
}
