/*
 * Finds the account codes that appear in both the profit and loss sequence and the balance sheet
 * sequence.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Databases.FSCustomStatements
{
    internal class GetDatabaseSharedAccountCodesQuery : IQuery<IList<string>>
    {
        internal EnumerableRowCollection<string> BalanceSheetAccountCodes { get; set; }
        internal EnumerableRowCollection<string> ProfitAndLossAccountCodes { get; set; }
    }
    internal class GetDatabaseSharedAccountCodes : IQueryHandler<GetDatabaseSharedAccountCodesQuery, IList<string>>
    {
        public IList<string> Handle(GetDatabaseSharedAccountCodesQuery query)
        {
            // Intersect keeps distinct values in profit and loss order. For example, P&L [A, B, B,
            // C] and balance sheet [B, C, D] give [B, C]. The result is an array, so it is
            // fixed-size behind IList.
            return query.ProfitAndLossAccountCodes.Intersect(query.BalanceSheetAccountCodes).ToArray();
        }
    }
}
