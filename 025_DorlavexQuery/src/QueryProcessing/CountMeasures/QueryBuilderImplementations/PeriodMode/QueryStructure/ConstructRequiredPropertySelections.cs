/*
 * Works out the entity selections a period-mode query needs from its query XML and its normalized
 * restriction. Handle wires up a chain of helpers: an ID resolver that uses the database name and
 * the connection, a converter from query selections to entity selections, and the getter that
 * combines query and restriction. It returns the getter's result.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities;
using static Dorlavex.Query.QueryProcessing.CountMeasures.Selections.QuerySelections;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.Sql.Connection;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.PeriodMode.QueryStructure
{
	internal class ConstructRequiredPropertySelections
	{
		public ConstructRequiredPropertySelections(IWrappedDBConnection dbConnection)
		{
			this.DBConnection = dbConnection;
		}

		private IWrappedDBConnection DBConnection { get; }

		public EntitySelections Handle(ConstructRequiredPropertyCommand command)
		{
			var selectionEntityIDResolver = new SelectionEntityIDResolver(command.Metadata.DatabaseMetadata.DatabaseName, this.DBConnection, command.Metadata);
			var convertQuerySelectionsToEntitySelections = new ConvertQuerySelectionsToEntitySelections(selectionEntityIDResolver, command.Metadata);
			var getEntitySelectionsForQueryAndRestrictions = new GetEntitySelectionsForQueryAndRestrictions(convertQuerySelectionsToEntitySelections);
			var query = new GetEntitySelectionsForQueryAndRestrictionsQuery
			{
				Query = command.Query,
				Restriction = command.Restrictions,
			};
			return getEntitySelectionsForQueryAndRestrictions.Handle(query);
		}
	}

	/// <summary>
	/// Input for ConstructRequiredPropertySelections.Handle; Metadata also supplies the database
	/// name for the ID resolver.
	/// </summary>
	internal class ConstructRequiredPropertyCommand
	{
		public QueryXml Query { get; set; }

		public NormalizedRestriction Restrictions { get; set; }

		public MetadataLookupHelper Metadata { get; set; }
	}
}
