/*
 * Copies every statement of one database, with its details, into another database as new entities
 * added to the given DbSet. Each copy gets a fresh GlobalID and the target DatabaseID. Category
 * and Classification statements take their TopLevelDimensionGlobalID from the command. Handle only
 * adds to the set, so nothing is written until the context that owns it saves.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.FS.Entities;
using Shared;
using Shared.CQS;
using Shared.Extensions;

namespace Dorlavex.FS.StatementStructure.CloningStatements
{
	public class CloneStatementsHandler : ICommandHandler<CloneStatementsCommand>
	{
		public CloneStatementsHandler(DbSet<EFStatement> dbSetStatement)
		{
			DbSetStatement = dbSetStatement;
		}

		private DbSet<EFStatement> DbSetStatement { get; }

		public void Handle(CloneStatementsCommand command)
		{
			var statementsToClone = DbSetStatement.Where(s => s.DatabaseID == command.DatabaseIDToCloneStatementsFrom);
			var createdEFStatements = new List<EFStatement>();
			foreach (var statementToClone in statementsToClone)
			{
				var efStatement = new EFStatement();
				efStatement.CopyProperties(statementToClone, readOnlyProperties: ExcludedStatementProperties);
				// A new GlobalID keeps the copy distinct from its source.
				efStatement.GlobalID = Guid.NewGuid();
                
                // Any other top-level dimension gets a new random GUID, which is not tied to
                // either GUID in the command.
                if (efStatement.TopLevelDimension == "Category")
                    efStatement.TopLevelDimensionGlobalID = command.CategoryDimensionGlobalIdDatabaseTo;
                else if (efStatement.TopLevelDimension == "Classification")
                    efStatement.TopLevelDimensionGlobalID = command.ClassificationDimensionGlobalIdDatabaseTo;
                else
                    efStatement.TopLevelDimensionGlobalID = Guid.NewGuid();

				// Details are rebuilt as new objects instead of reusing the source collection, so
				// the clone shares no detail objects with its source.
				var efStatementDetails = CopyStatementDetails(statementToClone.Details);
				efStatement.Details = efStatementDetails;
				// Set after the copy, this replaces any DatabaseID carried over from the source.
				efStatement.DatabaseID = command.DatabaseIDToCloneStatementsTo;
				createdEFStatements.Add(efStatement);

			}
			// All copies are added together only after the loop has read every source statement.
			DbSetStatement.AddRange(createdEFStatements);
		}

		private List<EFStatementDetail> CopyStatementDetails(IEnumerable<EFStatementDetail> statementDetails)
		{
			var efStatementDetails = new List<EFStatementDetail>();
			foreach (var statementDetail in statementDetails)
			{
				var efStatementDetail = new EFStatementDetail();
				efStatementDetail.CopyProperties(statementDetail, readOnlyProperties: ExcludedStatementDetailProperties);
				efStatementDetails.Add(efStatementDetail);
			}
			return efStatementDetails;
		}

		/// <summary>
		/// These names are passed as readOnlyProperties for details, so a copied detail takes no
		/// key or parent reference from its source.
		/// </summary>
		static readonly IReadOnlyCollection<string> ExcludedStatementDetailProperties = new List<string>
		{
			"ID",
			"StatementID",
			"Statement"
		};

		/// <summary>
		/// These names are passed as readOnlyProperties for statements; Handle then sets Details,
		/// GlobalID and TopLevelDimensionGlobalID itself.
		/// </summary>
		static readonly IReadOnlyCollection<string> ExcludedStatementProperties = new List<string>
		{
			"Details",
            "ID",
            "GlobalID",
            "TopLevelDimensionGlobalID"
        };
	}
}
