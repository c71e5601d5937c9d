/*
 * Web API endpoints that create, update and delete statement layouts for a database. Each action
 * authorises first, then runs a command handler from StatementLayoutsService. It then clears the
 * user database metadata cache for this database and the current user, so later reads do not serve
 * stale metadata. Create and Update then fetch the layout again by name and return what the
 * service holds, not the request body.
 */
using Dorlavex.FS.Handlers.StatementLayout;
using Dorlavex.FS.Models;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using System;

namespace Dorlavex.Controllers.API.Databases.FSCustomStatements
{
    [System.Web.Http.RoutePrefix("api/databases/{databaseID}/statementLayouts")]
    public class StatementLayoutsController : BaseApiController
    {
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }

        public StatementLayoutsController(IDatabaseAuthoriser databaseAuthoriser)
        {
            DatabaseAuthoriser = databaseAuthoriser;
        }

        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("")]
        [PascalCasing]
        public StatementLayout Create(int databaseID, [System.Web.Http.FromBody] StatementLayout statementLayout)
        {
            // Authorisation runs before the command is handled.
            DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(databaseID);
            AppContext.Master.StatementLayoutsService.CreateNewStatementLayout.Handle(new CreateNewStatementLayoutCommand
            {
                DatabaseID = databaseID,
                StatementLayout = statementLayout
            });
            // The cache is cleared after the write and before the re-read.
            AppContext.Cache.UserDatabaseMetadataCache.Clear(databaseID, AppContext.Cache.UserID);
            // The layout is fetched by the name in the request body, so this returns the one just
            // written only if names identify layouts within a database.
            return AppContext.Master.StatementLayoutsService.GetStatementLayoutByNameAndDatabaseID.Handle(
                 new GetStatementLayoutByNameAndDatabaseIDQuery
                 {
                     DatabaseID = databaseID,
                     Name = statementLayout.Name
                 });
        }

        [System.Web.Http.HttpPut]
        [System.Web.Http.Route("")]
        [PascalCasing]
        public StatementLayout Update(int databaseID, [System.Web.Http.FromBody] StatementLayout statementLayout)
        {
            DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(databaseID);
            AppContext.Master.StatementLayoutsService.UpdateStatementLayout.Handle(new UpdateStatementLayoutCommand
            {
                StatementLayout = statementLayout,
                DatabaseID = databaseID
            });
            // As in Create, the cache is cleared before the re-read. The lookup uses the name sent
            // in this request, so a renamed layout is found under its new name.
            AppContext.Cache.UserDatabaseMetadataCache.Clear(databaseID, AppContext.Cache.UserID);
            return AppContext.Master.StatementLayoutsService.GetStatementLayoutByNameAndDatabaseID.Handle(
                new GetStatementLayoutByNameAndDatabaseIDQuery
                {
                    DatabaseID = databaseID,
                    Name = statementLayout.Name
                });
        }

        [System.Web.Http.HttpDelete]
        [System.Web.Http.Route("{statementLayoutID}")]
        public void Delete(int databaseID, int statementLayoutID)
        {
            DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(databaseID);
            // The command carries only the layout ID. databaseID is used here only for
            // authorisation and for clearing the cache.
            AppContext.Master.StatementLayoutsService.DeleteStatementLayout.Handle(new DeleteStatementLayoutCommand
            {
                StatementLayoutID = statementLayoutID
            });
            // The cache is cleared so the deleted layout drops out of this user's cached metadata.
            AppContext.Cache.UserDatabaseMetadataCache.Clear(databaseID, AppContext.Cache.UserID);
        }
    }
}
