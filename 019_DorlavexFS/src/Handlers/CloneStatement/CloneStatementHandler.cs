/*
 * Clones a statement and its details into new entities and stages them for insertion. The handler
 * copies the given statement's properties and gives the copy a new GlobalID. It reuses the
 * top-level dimension GUID of a live statement with the same dimension in that database, or makes
 * a new one, clears IsDefault and attaches fresh copies of the mapped details.
 * CloneStatementValidationDecorator can wrap it to check the statement first.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.Identity;
using Dorlavex.FS.Extensions;
using Dorlavex.FS.Models;
using Shared.CQS;
using Shared.Extensions;
using System.Data.Entity;

namespace Dorlavex.FS.Handlers.CloneStatement
{
    /// <summary>
    /// Carries the statement to clone and the detail lines to give the clone.
    /// </summary>
    public class CloneStatementCommand
    {
        public CloneStatementCommand(Statement statement, IEnumerable<StatementDetail> statementDetails)
        {
            Statement = statement;
            StatementDetails = statementDetails;
        }

        public Statement Statement { get; set; }

        public IEnumerable<StatementDetail> StatementDetails { get; set; }
    }

    public class CloneStatementHandler : ICommandHandler<CloneStatementCommand>
    {
        public CloneStatementHandler(DbSet<EFStatement> dbSetStatement, IMapper mapper)
        {
            DbSetStatement = dbSetStatement ?? throw new ArgumentNullException(nameof(dbSetStatement));
            Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        private DbSet<EFStatement> DbSetStatement { get; }

        private IMapper Mapper { get; }

        public void Handle(CloneStatementCommand command)
        {
            var dbStatement = new EFStatement();

            dbStatement.CopyProperties(command.Statement);

            // Set after copying, so the clone never keeps the source's GlobalID.
            dbStatement.GlobalID = Guid.NewGuid();
            dbStatement.TopLevelDimensionGlobalID =
                DbSetStatement.GetTLDGlobalIdIfExists(DatabaseId.From(dbStatement.DatabaseID), dbStatement.TopLevelDimension) ?? Guid.NewGuid();
            // A clone is never marked default, whatever the source was.
            dbStatement.IsDefault = false;
            var newStatementDetails = Mapper.Map<IEnumerable<EFStatementDetail>>(command.StatementDetails);
            // Details are copied into new instances, so the clone's lines are separate objects
            // from the ones the mapper returned.
            var copiedStatementDetails = CopyStatementDetails(newStatementDetails);
            dbStatement.Details = copiedStatementDetails;
            dbStatement.DatabaseID = command.Statement.DatabaseID;

            DbSetStatement.Add(dbStatement);
        }

        private List<EFStatementDetail> CopyStatementDetails(IEnumerable<EFStatementDetail> statementDetails)
        {
            var statementDetailsList = new List<EFStatementDetail>();

            foreach (var statementDetail in statementDetails)
            {
                var statementDetailCopy = new EFStatementDetail();
                statementDetailCopy.CopyProperties(statementDetail);
                statementDetailsList.Add(statementDetailCopy);
            }

            return statementDetailsList;
        }
    }
}
