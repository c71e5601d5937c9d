/*
 * Clones a source statement by building a new Statement that is enabled, not default and not
 * deleted. The new statement takes the requested name and top-level dimension, but the source's
 * database and type. It is passed with the source's detail rows to the CloneStatement command. The
 * created statement is then read back by its new name within the source's database.
 */
using Dorlavex.FS.Handlers.CloneStatement;
using Dorlavex.FS.Handlers.GetStatementByNameAndDatabaseID;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.Controllers.API.StatementsControllerUtilities.Cloning
{
    internal class PerformClone : IQueryHandler<PerformCloneQuery, Statement>
    {
        public Statement Handle(PerformCloneQuery query)
        {
            var statement = BuildNewCloneStatement(
                query.SourceStatement.Statement,
                query.NewClonedStatementName,
                query.NewClonedStatementTLD,
                query.NewClonedStatementUsesExistingTLD);

            query.StatementsService.CloneStatement.Handle(
                new CloneStatementCommand(statement, query.SourceStatement.StatementDetails));

            // The command returns nothing here, so the new statement is found again by name and by
            // the source's database ID.
            return query.StatementsService.GetStatementByNameAndDatabaseID.Handle(
                new GetStatementByNameAndDatabaseIDQuery(
                    query.NewClonedStatementName, query.SourceStatement.Statement.DatabaseID));
        }

        /// <summary>
        /// Only DatabaseID and Type come from the source, and every other field comes from the
        /// request or is fixed.
        /// </summary>
        static Statement BuildNewCloneStatement(Statement sourceStatement, string clonedStatementName,
            string clonedStatementTLD, bool clonedUsesExistingTLD)
        {
            return new Statement
            {
                Name = clonedStatementName,
                TopLevelDimension = clonedStatementTLD,
                IsDefault = false,
                DatabaseID = sourceStatement.DatabaseID,
                IsDeleted = false,
                IsEnabled = true,
                Type = sourceStatement.Type,
                UsesExistingTLD = clonedUsesExistingTLD
            };
        }
    }
}
