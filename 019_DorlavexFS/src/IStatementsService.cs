/*
 * Exposes each financial statement operation as its own command or query handler, so a caller runs
 * one handler rather than a service method. The single direct method sets a statement's top-level
 * dimension global id. Queries find statements by id, by name within a database, or by database.
 * The service is disposable and is disposed after use.
 */
using System;
using Dorlavex.Identity;
using System.Linq;
using System.Collections.Generic;
using Dorlavex.FS.Models;
using Shared.CQS;
using Dorlavex.FS.Handlers;
using Dorlavex.Master.Handlers.RenameStatement;
using Dorlavex.FS.Handlers.GetDetailsByStatementID;
using Dorlavex.FS.Handlers.GetStatementByID;
using Dorlavex.FS.Handlers.GetStatementsWithDetailsByDatabaseID;
using Dorlavex.FS.Handlers.GetAllDetailsByStatementNameAndDatabaseID;
using Dorlavex.FS.Handlers.GetStatementByNameAndDatabaseID;
using Dorlavex.FS.Handlers.UpdateCustomSortOrder;
using Dorlavex.FS.Handlers.UpdateCustomSortOrderByStatementDimension;
using Dorlavex.FS.Handlers.UpdateStatementsForDatabase;
using Dorlavex.FS.Handlers.GetCustomSortOrderByStatementID;
using Dorlavex.FS.Handlers.ReplaceStatementDetailsForStatement;
using Dorlavex.FS.Handlers.CloneStatement;
using Dorlavex.FS.Handlers.GetStatementsByDatabaseID;
using Dorlavex.FS.Handlers.CreateStatementWithDetails;
using Dorlavex.FS.Handlers.CreateDefaultStatementAndDetailsIfNoneExist;
using Dorlavex.FS.Handlers.GetAllDetailsForDefaultStatementOfTypeAndDatabaseID;
using Dorlavex.FS.Handlers.CleanupDeletedStatements;
using Dorlavex.FS.StatementStructure.CloningStatements;

namespace Dorlavex.FS
{
    /// <summary>
    /// The financial statements' handlers, each with its authorisation, validation and unit of work.
    /// </summary>
    public interface IStatementsService : System.IDisposable
    {
        ICommandHandler<CloneStatementCommand> CloneStatement { get; }

        /// <summary>
        /// Takes a bare int as its command rather than a command type, so nothing else can travel
        /// with the value.
        /// </summary>
        ICommandHandler<int> CleanupDeletedStatements { get; }

        ICommandHandler<CreateDefaultStatementAndDetailsIfNoneExistCommand> CreateDefaultStatementAndDetailsIfNoneExist { get; }

        /// <summary>
        /// Not a handler: it is called directly with the statement's ordinal id and the Guid of its
        /// top-level dimension, so no command object is built.
        /// </summary>
        void SetTopLevelDimensionGlobalIdForStatement(StatementId statementId, Guid tldGlobalId);

        /// <summary>
        /// Works from a CloneStatementsCommand for a database, whereas CloneStatement above takes a
        /// single CloneStatementCommand.
        /// </summary>
        ICommandHandler<CloneStatementsCommand> CloneStatementsForDatabase { get; }

        /// <summary>
        /// Takes only a CreateStatementCommand, whereas CreateStatementWithDetails below takes the
        /// details inside its own command.
        /// </summary>
        ICommandHandler<CreateStatementCommand> CreateStatementWithDefaultDetails { get; }

        ICommandHandler<CreateStatementWithDetailsCommand> CreateStatementWithDetails { get; }

        ICommandHandler<DeleteStatementCommand> DeleteStatement { get; }

        ICommandHandler<UpdateCustomSortOrderCommand> UpdateCustomSortOrder { get; }

        ICommandHandler<UpdateCustomSortOrderByStatementDimensionCommand> UpdateCustomSortOrderByStatementDimension { get; }

        ICommandHandler<UpdateStatementsForDatabaseCommand> UpdateStatementsForDatabase { get; }

        ICommandHandler<ReplaceStatementDetailsForStatementCommand> ReplaceStatementDetailsForStatement { get; }

        /// <summary>
        /// Takes the same command type as ReplaceStatementDetailsForStatement but is a separate
        /// handler, so a caller chooses the group synchronisation path by which property it uses.
        /// </summary>
        ICommandHandler<ReplaceStatementDetailsForStatementCommand> ReplaceStatementDetailsForStatementForGroupSynchronisation { get; }

        /// <summary>
        /// Its command type comes from the Master handlers namespace rather than the FS handler
        /// namespaces used by the other members.
        /// </summary>
        ICommandHandler<RenameStatementCommand> RenameStatement { get; }

        IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<StatementDetail>> GetDetailsByStatementID { get; }

        IQueryHandler<GetCustomSortOrderByStatementIDQuery, IEnumerable<CustomSortOrder>> GetCustomSortOrderByStatementID { get; }

        IQueryHandler<GetAllDetailsByStatementNameAndDatabaseIDQuery, IEnumerable<StatementDetail>> GetOrderedDetailsByStatementNameAndDatabaseID { get; }

        IQueryHandler<GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDQuery, IEnumerable<StatementDetail>> GetOrderedDetailsForDefaultStatementOfTypeAndDatabaseID { get; }

        /// <summary>
        /// Returns one statement, found by id here or by name within a database below; the other
        /// queries return sequences.
        /// </summary>
        IQueryHandler<GetStatementByIDQuery, Statement> GetStatementByID { get; }

        IQueryHandler<GetStatementByNameAndDatabaseIDQuery, Statement> GetStatementByNameAndDatabaseID { get; }

        IQueryHandler<GetStatementsByDatabaseIDQuery, IEnumerable<Statement>> GetStatementsByDatabaseID { get; }

        IQueryHandler<GetStatementsWithDetailsByDatabaseIDQuery, IEnumerable<StatementWithDetails>> GetStatementsWithDetailsByDatabaseID { get; }
    }
}
