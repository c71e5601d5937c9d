/*
 * Adds a Group detail to a statement for every entity of its top-level dimension that no existing
 * detail already names. The entity values come from the injected IEntityFetcher and the existing
 * details from the statements service, with names compared ignoring case. When groups are missing,
 * they are appended after the existing details and the whole list is written back through the
 * service's replace handler. Otherwise nothing is written.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.CQS;
using Dorlavex.FS.Models;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Handlers.GetDetailsByStatementID;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Handlers.ReplaceStatementDetailsForStatement;
using Dorlavex.FS.StatementStructure.DimensionEntities;

namespace Dorlavex.FS.StatementStructure
{
    public class SynchroniseGroupsForStatement : ICommandHandler<SynchroniseGroupsForStatement.SynchroniseGroupsForStatementCommand>
    {
        public SynchroniseGroupsForStatement(IStatementsService statementsService, IEntityFetcher fetchDistinctEntities)
        {
            FetchDistinctEntities = fetchDistinctEntities;
            StatementsService = statementsService;
        }

        private IEntityFetcher FetchDistinctEntities { get; }

        private IStatementsService StatementsService { get; }

        public void Handle(SynchroniseGroupsForStatementCommand command)
        {
			// A statement whose TopLevelDimension matches no dimension name exactly is skipped,
			// which also keeps GetDimensionID from throwing.
			if(!CanStatementBeSynchronised(command.Statement, command.DatabaseMetadata))
			{
				return;
			}

            var currentEntities = FetchDistinctEntities.Handle(
				new EntityFetcherQuery
				{
					DimensionID = GetDimensionID(command.Statement.TopLevelDimension, command.DatabaseMetadata),
					DatabaseMetadata = command.DatabaseMetadata
				});

			var statementDetails = StatementsService.GetDetailsByStatementID.Handle(
				new GetDetailsByStatementIDQuery(command.Statement.ID));

            var groupsNeedToBeAdded = GetGroupsToAdd(statementDetails, currentEntities);
            if (groupsNeedToBeAdded.Count() > 0)
            {
                var fullStatementDetails = GetFullStatementDetails(groupsNeedToBeAdded, statementDetails);
                StatementsService.ReplaceStatementDetailsForStatementForGroupSynchronisation.Handle(
                    new ReplaceStatementDetailsForStatementCommand(command.Statement.ID, fullStatementDetails));
            }
        }

		private static bool CanStatementBeSynchronised(Statement statement, DatabaseMetadata databaseMetadata)
        {
            return DoesDimensionExist(statement.TopLevelDimension, databaseMetadata);
        }

        /// <summary>
        /// Each new group takes the next identifier and the next sequence over the details passed
        /// in, so passing the growing list keeps both unique across a batch of new groups.
        /// </summary>
        private static StatementDetail CreateGroup(string groupName, IEnumerable<StatementDetail> currentStatementDetails)
        {
            return new StatementDetail
            {
                Name = groupName,
                Type = "Group",
                Identifier = new GetNextIdentifierForStatementDetail().Handle(new GetNextIdentifierForStatementDetailQuery { CurrentStatementDetails = currentStatementDetails }),
                Sequence = GetNextSequence(currentStatementDetails)
            };
        }

        private static bool DoesDimensionExist(string dimensionName, DatabaseMetadata databaseMetadata)
        {
            return databaseMetadata.Dimensions.Any(dimension => dimension.Name == dimensionName);
        }

        /// <summary>
        /// Single throws if two dimensions share the name; it uses the same exact, case-sensitive
        /// match as DoesDimensionExist.
        /// </summary>
        private static int GetDimensionID(string dimensionName, DatabaseMetadata databaseMetadata)
        {
            return databaseMetadata.Dimensions.Single(dimension => dimension.Name == dimensionName).ID;
        }

        private static IEnumerable<StatementDetail> GetFullStatementDetails(IEnumerable<string> groupsToAdd, IEnumerable<StatementDetail> currentStatementDetails)
        {
            // The list starts as a copy of the existing details and grows with each added group:
            // with identifiers a and b and sequences 1 and 2, adding Cash then Debt gives Cash c/3
            // and Debt d/4.
            var currentStatementDetailsWithAddedGroups = new List<StatementDetail>(currentStatementDetails);
            foreach (var groupToAdd in groupsToAdd)
                currentStatementDetailsWithAddedGroups.Add(CreateGroup(groupToAdd, currentStatementDetailsWithAddedGroups));
            return currentStatementDetailsWithAddedGroups;
        }
        
        private static IEnumerable<string> GetGroupsToAdd(IEnumerable<StatementDetail> statementDetails, IEnumerable<string> currentEntities)
		{
            // Both sides are lowered with the invariant culture, so an entity Cash matches a
            // detail named CASH. Entities that differ from each other only in case are each added,
            // since the set holds only existing detail names.
            var currentDetailNames = new HashSet<string>(statementDetails.Select(detail => detail.Name.ToLowerInvariant()));
			return currentEntities.Where(entityName => !currentDetailNames.Contains(entityName.ToLowerInvariant()));
		} 

        /// <summary>
        /// Max throws on an empty sequence, so an empty detail list starts numbering at 1 instead.
        /// </summary>
        private static int GetNextSequence(IEnumerable<StatementDetail> currentStatementDetails)
        {
            if (currentStatementDetails.Count() == 0)
            {
                return 1;
            }
            return currentStatementDetails.Max(detail => detail.Sequence) + 1;
        }

        /// <summary>
        /// Input for one statement: the statement itself, the metadata used to find its dimension,
        /// and its database ID.
        /// </summary>
        public class SynchroniseGroupsForStatementCommand
        {
            public int DatabaseID { get; set; }
			public DatabaseMetadata DatabaseMetadata { get; set; }
            public Models.Statement Statement { get; set; }
        }
    }
}
