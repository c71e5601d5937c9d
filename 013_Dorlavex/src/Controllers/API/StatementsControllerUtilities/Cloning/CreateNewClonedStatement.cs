/*
 * Clones a financial statement. It loads the source statement with its details, checks that the
 * caller may manage custom statements in the source's database, creates the copy, and copies the
 * source's account mappings only when the copy does not reuse an existing top-level dimension.
 * Handle fixes the order of these steps. Authorisation needs the database ID, which comes from the
 * loaded source. Mapping cloning needs the ID and name that the clone step returns. Each helper
 * builds a fresh handler per call and passes it services taken from AppContext.
 */
using Dorlavex.Controllers.API.Databases;
using Dorlavex.FS.Handlers.CloneStatement;
using Dorlavex.FS.Handlers.GetDetailsByStatementID;
using Dorlavex.FS.Handlers.GetStatementByID;
using Dorlavex.FS.Handlers.GetStatementByNameAndDatabaseID;
using Dorlavex.FS.Models;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Shared.CQS;

namespace Dorlavex.Controllers.API.StatementsControllerUtilities.Cloning
{
    internal class CreateNewClonedStatement : IQueryHandler<CreateNewClonedStatementQuery, Statement>
    {
        /// <summary>
        /// The three dependencies are stored in get-only properties and shared by every Handle call
        /// on this instance.
        /// </summary>
        internal CreateNewClonedStatement(AppContext appContext, IDatabaseAuthoriser databaseAuthoriser, IDatabaseRepository databaseRepository)
        {
            AppContext = appContext;
            DatabaseAuthoriser = databaseAuthoriser;
            DatabaseRepository = databaseRepository;
        }

        private AppContext AppContext { get; }
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private IDatabaseRepository DatabaseRepository { get; }

        public Statement Handle(CreateNewClonedStatementQuery query)
        {
            // The source is loaded before authorisation because the database ID that the check
            // needs comes from this loaded statement.
            var sourceStatement = GetSourceStatementWithDetails(query.StatementID);

            // This check sits before PerformClone, so it runs before any statement is created.
            DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(sourceStatement.Statement.DatabaseID);

            var clonedStatement = PerformClone(
                query.CloneStatement.UsesExistingTLD,
                query.CloneStatement.Name,
                query.CloneStatement.TopLevelDimension,
                sourceStatement);

            // The branch reads the flag from the returned clone, not from the query, so the
            // created statement's own value decides whether mappings are copied.
            if (!clonedStatement.UsesExistingTLD)
            {
                CloneAccountMappings(
                    clonedStatement.DatabaseID,
                    sourceStatement.Statement.ID,
                    sourceStatement.Statement.Name,
                    clonedStatement.ID,
                    clonedStatement.Name);
            }
            return clonedStatement;
        }

        void CloneAccountMappings(
            int databaseID,
            int sourceStatementID,
            string sourceStatementName,
            int clonedStatementID,
            string clonedStatementName)
        {
            // The ID is resolved to a name because the metadata cache lookup below is keyed by
            // database name.
            var databaseName = DatabaseRepository.GetByID(databaseID).Name;

            // Source and clone are passed by both ID and name, together with the database's cached
            // metadata and the master item context.
            new CloneStatementAccountMappings().Handle(
                new CloneStatmentAccountMappingsCommand
                {
                    DatabaseID = databaseID,
                    SourceStatementID = sourceStatementID,
                    SourceStatementName = sourceStatementName,
                    ClonedStatementID = clonedStatementID,
                    DatabaseMetaData = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(databaseName),
                    ClonedStatementName = clonedStatementName,
                    ItemContext = AppContext.Master.Items
                });
        }

        SourceStatementWithDetails GetSourceStatementWithDetails(
            int statementID)
        {
            // The statements service travels inside the query rather than through a constructor,
            // since the handler is created with no arguments.
            return new GetSourceStatementWithDetails().Handle(
                new GetSourceStatementWithDetailsQuery
                {
                    StatementID = statementID,
                    StatementsService = AppContext.StatementsService
                });
        }

        Statement PerformClone(bool usesExistingTLD,
            string cloneStatementName,
            string cloneStatementTLD,
            SourceStatementWithDetails sourceStatement)
        {
            // The query's name and top-level dimension come straight from the request, and the
            // source's details are passed along with it.
            return new PerformClone().Handle(new PerformCloneQuery
            {
                NewClonedStatementUsesExistingTLD = usesExistingTLD,
                NewClonedStatementName = cloneStatementName,
                NewClonedStatementTLD = cloneStatementTLD,
                SourceStatement = sourceStatement,
                StatementsService = AppContext.StatementsService
            });
        }
    }
}
