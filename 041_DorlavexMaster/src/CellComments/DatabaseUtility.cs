/*
 * Resolves dimensions by name and lists a dimension's entities, reading them from the database
 * once per dimension and finance mode and caching the result. A finance mode applies only to
 * profit-and-loss or balance-sheet modes on a dimension that is, or sits under, Account. Such
 * lists come from generated finance SQL and always contain "###". Other lists come from the
 * entity-listing query. The cached lists also feed two cached property-value strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Queries;
using Dorlavex.Master.Connections;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Dorlavex.Query;
using Dorlavex.Query.ListEntities;
using Shared.Sql.Connection;

namespace Dorlavex.Master.CellComments
{
	public class DatabaseUtility : IDatabaseUtility
	{
		readonly DatabaseMetadata _databaseMetadata;
		readonly IAnyDbConnectionFactory _anyDbConnectionFactory;
		readonly IDictionary<string, Dimension> _dimensions;
		/// <summary>
		/// Keyed by dimension name and resolved finance mode, where null stands for every
		/// non-finance mode, so all of those modes share one list per dimension.
		/// </summary>
		readonly IDictionary<(string Dimension, string Mode), IList<string>> _dimensionEntities
			= new Dictionary<(string, string), IList<string>>();
		readonly IDictionary<(string Dimension, string Mode), (string AllDistinct, string ExceptAllocationsDistinct)> _dimensionAllEntitiesStrings
			= new Dictionary<(string, string), (string, string)>();

		public DatabaseUtility(DatabaseMetadata databaseMetadata, IAnyDbConnectionFactory anyDbConnectionFactory)
		{
			_databaseMetadata = databaseMetadata;
			_anyDbConnectionFactory = anyDbConnectionFactory;
			// ToDictionary throws if the metadata holds two dimensions with the same name.
			_dimensions = _databaseMetadata.Dimensions.ToDictionary(d => d.Name);
		}

		/// <summary>
		/// Returns null for an unknown name, whereas the private lookup below throws.
		/// </summary>
		public Dimension GetDimension(string dimension) =>
			_dimensions.TryGetValue(dimension, out var dim)
				? dim
				: null;

		public IList<string> GetDimensionEntities(string dimensionName, string mode)
		{
			var (dimension, financeMode) = GetDimensionAndFinanceMode(dimensionName, mode);
			if (_dimensionEntities.TryGetValue((dimensionName, financeMode), out var entities))
				return entities;

			IList<string> result = financeMode == null
				? GetOtherDimensionEntities(dimensionName)
				: GetFinanceDimensionEntities(_databaseMetadata, dimension, financeMode);

			_dimensionEntities.Add((dimensionName, financeMode), result);
			return result;
		}

		public (string AllDistinct, string ExceptAllocationsDistinct) GetDimensionEntitiesPropertyValuesStrings(string dimensionName, string mode)
		{
			// Only the resolved finance mode is used, so the key matches the entity cache's key.
			var (_, financeMode) = GetDimensionAndFinanceMode(dimensionName, mode);
			if (_dimensionAllEntitiesStrings.TryGetValue((dimensionName, financeMode), out var keyValue))
				return keyValue;

			var entities = GetDimensionEntities(dimensionName, mode);
			var allDistinct = Normalise.GetSortedDistinctPropertyValues(entities);
			// The second string leaves out "###". Finance lists always carry it; other lists only
			// if the query returned it.
			var exceptAllocationsDistinct =
				Normalise.GetSortedDistinctPropertyValues(
					entities
						.Where(e => e != "###")
						.ToArray());
			var result = (allDistinct, exceptAllocationsDistinct);

			_dimensionAllEntitiesStrings.Add((dimensionName, financeMode), result);
			return result;
		}

		public DatabaseMetadata GetMetadata() =>
			_databaseMetadata;

		(Dimension Dimension, string FinancialMode) GetDimensionAndFinanceMode(string dimensionName, string mode)
		{
			// Throws KeyNotFoundException for a name that is not in the metadata.
			var dimension = _dimensions[dimensionName];
			// Example: "FinanceBalanceSheet" on a dimension whose parent is Account resolves to
			// that mode. The same mode on a dimension neither named nor parented Account resolves
			// to null, as does any other mode.
			var financeMode = new[] { "FinancePAndL", "FinanceBalanceSheet" }.Contains(mode)
			                  && new[] { dimension.Name, dimension.Parent }.Contains("Account")
				? mode
				: null;
			return (dimension, financeMode);
		}

		/// <summary>
		/// Always uses the activity filter "Opportunities" and an empty restriction set, whatever
		/// mode was asked for, and keeps only each entity's value.
		/// </summary>
		IList<string> GetOtherDimensionEntities(string dimensionName)
		{
			using (var connection = _anyDbConnectionFactory.CreateSqlConnection(_databaseMetadata.DatabaseName))
			{
				var listEntitiesForGivenDimension = new ListEntitiesForGivenDimension(connection, _databaseMetadata);
				var dbEntities = listEntitiesForGivenDimension.Handle(new ListEntitiesForGivenDimensionQuery()
				{
					ActivityFilter = "Opportunities",
					DimensionName = dimensionName,
					Restrictions = new NormalizedRestriction(new RestrictionXml())
				});
				return dbEntities.Select(e => e.Value).ToArray();
			}
		}

		IList<string> GetFinanceDimensionEntities(DatabaseMetadata databaseMetadata, Dimension dimension, string financeMode)
		{
			string sql = GetFinanceDimensionEntitiesSQL(databaseMetadata, financeMode, dimension);
			using (var connection = _anyDbConnectionFactory.CreateSqlConnection(_databaseMetadata.DatabaseName))
			{
				var result = connection
					.DataTable(sql)
					.AsEnumerable()
					.Select(r => r[0].ToString())
					.ToList();
				// Appends "###" at the end only when the SQL did not already return it, so it
				// appears at most once from this step.
				if (!result.Contains("###"))
					result.Add("###");
				return result;
			}
		}

		/// <summary>
		/// The default branch is not reached from GetFinanceDimensionEntities, which only receives
		/// the two resolved modes.
		/// </summary>
		static string GetFinanceDimensionEntitiesSQL(DatabaseMetadata databaseMetadata, string financeMode, Dimension dimension)
		{
			string sql;
			switch (financeMode)
			{
				case "FinancePAndL":
					sql = DimensionEntities.GetSql(databaseMetadata, dimension.Name, DimensionEntities.IsProfitAndLossStream);
					break;
				case "FinanceBalanceSheet":
					sql = DimensionEntities.GetSql(databaseMetadata, dimension.Name, DimensionEntities.IsBalanceSheetStream);
					break;
				default:
					throw new ArgumentException();
			}

			return sql;
		}
	}
}
