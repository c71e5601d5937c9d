/*
 * Handles statement layouts through create, update and delete commands and two queries. One query
 * returns all layouts of a database; the other picks one layout by its name and database id
 * together, so names are looked up per database.
 */
using System.Collections.Generic;
using Dorlavex.FS.Handlers.StatementLayout;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS
{
    public interface IStatementLayoutsService
    {
        ICommandHandler<CreateNewStatementLayoutCommand> CreateNewStatementLayout { get; }

        ICommandHandler<UpdateStatementLayoutCommand> UpdateStatementLayout { get; }

        ICommandHandler<DeleteStatementLayoutCommand> DeleteStatementLayout { get; }

        IQueryHandler<GetStatementLayoutsByDatabaseIDQuery, IEnumerable<StatementLayout>> GetStatementLayoutsByDatabaseID { get; }

        IQueryHandler<GetStatementLayoutByNameAndDatabaseIDQuery, StatementLayout> GetStatementLayoutByNameAndDatabaseID { get; }
    }
}
