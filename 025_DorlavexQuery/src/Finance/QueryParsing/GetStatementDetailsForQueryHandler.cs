/*
 * Resolves the statement details a query needs by choosing one of three injected handlers. The
 * query's financial statement is tried by ID first, then by name within the database. If neither
 * is set, the default statement of the requested type for the database is used.
 */
using System.Collections.Generic;

using Dorlavex.FS.Handlers.GetAllDetailsByStatementNameAndDatabaseID;
using Dorlavex.FS.Handlers.GetAllDetailsForDefaultStatementOfTypeAndDatabaseID;
using Dorlavex.FS.Handlers.GetDetailsByStatementID;
using Dorlavex.FS.Models;
using Dorlavex.QueryModels;

using Shared.CQS;

namespace Dorlavex.Query.Finance.QueryParsing
{
    public class GetStatementDetailsForQueryHandler : IQueryHandler<GetStatementDetailsForQueryQuery, IEnumerable<StatementDetail>>
    {
        public GetStatementDetailsForQueryHandler(
            IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<StatementDetail>> getDetailsByStatementID,
            IQueryHandler<GetAllDetailsByStatementNameAndDatabaseIDQuery, IEnumerable<StatementDetail>> getDetailsByStatementNameAndDatabaseID,
            IQueryHandler<GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDQuery, IEnumerable<StatementDetail>> getDetailsForDefaultStatementByTypeAndDatabaseID
        )
        {
            GetDetailsByStatementID = getDetailsByStatementID;
            GetDetailsByStatementNameAndDatabaseID = getDetailsByStatementNameAndDatabaseID;
            GetDetailsForDefaultStatementByTypeAndDatabaseID = getDetailsForDefaultStatementByTypeAndDatabaseID;
        }

        private IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<StatementDetail>> GetDetailsByStatementID { get; }
        private IQueryHandler<GetAllDetailsByStatementNameAndDatabaseIDQuery, IEnumerable<StatementDetail>> GetDetailsByStatementNameAndDatabaseID { get; }
        private IQueryHandler<GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDQuery, IEnumerable<StatementDetail>> GetDetailsForDefaultStatementByTypeAndDatabaseID { get; }

        public IEnumerable<StatementDetail> Handle(GetStatementDetailsForQueryQuery query)
        {
            FinancialStatement queryFinancialStatement = query.QueryFinancialStatement;
            // A nonzero StatementID takes precedence, and the database ID is not passed on in this
            // case.
            if (queryFinancialStatement != null && queryFinancialStatement.StatementID != 0)
            {
                GetDetailsByStatementIDQuery nameQuery = new GetDetailsByStatementIDQuery(queryFinancialStatement.StatementID);

                return GetDetailsByStatementID.Handle(nameQuery);
            }

            // A null financial statement skips both this branch and the ID branch and falls
            // through to the default. A name made only of whitespace counts as unset.
            if (!string.IsNullOrWhiteSpace(queryFinancialStatement?.StatementName))
            {
                GetAllDetailsByStatementNameAndDatabaseIDQuery nameQuery = new GetAllDetailsByStatementNameAndDatabaseIDQuery
                {
                    StatementName = queryFinancialStatement.StatementName,
                    DatabaseID = query.DatabaseID
                };

                return GetDetailsByStatementNameAndDatabaseID.Handle(nameQuery);
            }

            // StatementType is read only on this path, when neither an ID nor a name is given.
            GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDQuery typeQuery = new GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDQuery
            {
                StatementType = query.StatementType,
                DatabaseID = query.DatabaseID
            };
            return GetDetailsForDefaultStatementByTypeAndDatabaseID.Handle(typeQuery);
        }
    }
}
