/*
 * Loads the extra dimensions attached to each custom statement and pairs each dimension name with
 * a global ID. The global IDs are read from the Branch table, but only when global identifiers
 * exist. Load passes the query method to FailSafeMetadataLoader, together with a setter that
 * stores the result on the metadata and a fallback that stores an empty dictionary. The result is
 * grouped by statement name.
 */
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Data;

namespace Dorlavex.Database.Metadata.Loader
{
	class AdditionalDimensionsForStatementsLoader
	{
		/// <summary>
		/// Queried only when GlobalIdentifiersExist is true.
		/// </summary>
		private static readonly string SelectGlobalIdAndNameFromBranch =
			$"SELECT GlobalID, Name FROM Branch";

		public AdditionalDimensionsForStatementsLoader(
			IWrappedDBConnection databaseConnection,
			bool globalIdentifiersExist
		)
		{
			DatabaseConnection = databaseConnection;
			GlobalIdentifiersExist = globalIdentifiersExist;
		}

		private IWrappedDBConnection DatabaseConnection { get; }

		private bool GlobalIdentifiersExist { get; }

		public void Load(DatabaseMetadata metadata)
		{
			new FailSafeMetadataLoader<
					DatabaseMetadata,
					IReadOnlyDictionary<string, List<DimensionNameAndGlobalId>>
				>(
					metadata,
					LoadAdditionalDimensionsForStatements,
					(DatabaseMetadata databaseMetadata, IReadOnlyDictionary<string, List<DimensionNameAndGlobalId>> loadedData) =>
						databaseMetadata.AdditionalDimensionsDataForCustomStatement = loadedData
				,
					databaseMetadata => databaseMetadata.AdditionalDimensionsDataForCustomStatement =
						new Dictionary<string, List<DimensionNameAndGlobalId>>()
				)
				.TryLoadMetadataInformation();
		}

		private IReadOnlyDictionary<string, List<DimensionNameAndGlobalId>> LoadAdditionalDimensionsForStatements()
		{
			var dimensionNameByGlobalID = new Dictionary<string, Guid?>();

			// Without global identifiers this lookup stays empty, so every pair built below gets a
			// null global ID.
			if (GlobalIdentifiersExist)
			{
				foreach (DataRow row in DatabaseConnection.DataTable(SelectGlobalIdAndNameFromBranch).Rows)
				{
					var dimensionName = (string)row["Name"];
					// A GlobalID that is not a string, such as a database null, becomes null
					// through 'as'; a string value must parse as a Guid or Guid.Parse throws.
					var dimensionGlobalId = row["GlobalID"] as string;
					var globalID = dimensionGlobalId == null ? default(Guid?) : Guid.Parse(dimensionGlobalId);

					// Dictionary.Add throws on a repeated branch name.
					dimensionNameByGlobalID.Add(dimensionName, globalID);
				}
			}

			var dimensionsByStatements = new Dictionary<string, List<DimensionNameAndGlobalId>>();
			foreach (DataRow row in DatabaseConnection.DataTable("SELECT DimensionName, CustomStatementName FROM AdditionalDimensionsForCustomStatements").Rows)
			{
				var statementName = (string)row["CustomStatementName"];
				// Rows are grouped by statement name, and a statement's list is created the first
				// time that name appears; the default dictionary comparer is case-sensitive.
				if (!dimensionsByStatements.ContainsKey(statementName)) dimensionsByStatements.Add(statementName, new List<DimensionNameAndGlobalId>());
				var dimensionName = (string)row["DimensionName"];
				// A dimension name missing from the Branch lookup gets a null global ID.
				dimensionsByStatements[statementName].Add(new DimensionNameAndGlobalId(dimensionName, dimensionNameByGlobalID.TryGetValue(dimensionName, out var globalId) ? globalId : default) );
			}

			return dimensionsByStatements;
		}
	}
}
