/*
 * Reads and rewrites rebate data through one SqlConnection given to the constructor, which opens
 * it if closed; the shown code never closes it. Most queries are scoped to one rebate setup by the
 * project ID placed in the SQL text and return dictionaries keyed by RBTMasterHeader ID.
 * UpdateTableSchema renames columns across the project's tables. GetBracketName formats a bracket
 * label without touching the database.
 */
using Shared.Extensions;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dorlavex.Rebates.Entities;

namespace Dorlavex.Rebates.Helpers
{
	public class RebatesHelper
	{
		public RebatesHelper(SqlConnection rebatesConnection)
		{
			RebatesConnection = rebatesConnection;
			if (RebatesConnection.State == ConnectionState.Closed)
			{
				RebatesConnection.Open();
			}
		}
		private SqlConnection RebatesConnection { get; }

		/// <summary>
		/// Headers with no bracket details drop out of the grouped count, so a second query lists
		/// every header of the setup and fills the gaps with 0. Example: headers 5 and 6, with
		/// three details under header 5, give {5: 3, 6: 0}.
		/// </summary>
		public Dictionary<int, int> GetRebateIDToBracketCountForProject(int projectID)
		{
			string countQuery = string.Format(@"select mh.ID, count(*) as [Count] from [dbo].[RBTBracketDetail] bd
                            inner join [dbo].[RBTMasterDetail] md on bd.[MasterDetailID] = md.[ID]
                            inner join [dbo].[RBTMasterHeader] mh on md.[MasterHeaderID] = mh.[ID]
                            where mh.[SetupID] = {0}
                            group by mh.[ID]", projectID);
			var countDataTable = RebatesConnection.DataTable(countQuery);
			var idToIntDictionary = countDataTable.ToDictionary<int, int>("ID", "Count");

			string allQuery = string.Format(@"select [ID] from [dbo].[RBTMasterHeader]
                            where [SetupID] = {0}", projectID);
			var ids = RebatesConnection.IntList(allQuery).Where(i => !idToIntDictionary.ContainsKey(i)).ToList();
			foreach (var id in ids)
			{
				idToIntDictionary[id] = 0;
			}

			return idToIntDictionary;
		}

		/// <summary>
		/// A header is a parent when any header, in any setup, names it in
		/// AlternateBracketMasterHeaderID; every header of the setup gets an entry.
		/// </summary>
		public Dictionary<int, bool> GetRebateIDToIsParentForProject(int projectID)
		{
			string isParentQuery = string.Format(@"select ID,
                            case
                                when ID in (select [AlternateBracketMasterHeaderID] from [dbo].[RBTMasterHeader]) then cast(1 as bit)
                            else
                                cast(0 as bit)
                            end as [IsParent]
                        from [dbo].[RBTMasterHeader]
                        where [SetupID] = {0}", projectID);
			var isParentDataTable = RebatesConnection.DataTable(isParentQuery);
			return isParentDataTable.ToDictionary<int, bool>("ID", "IsParent");
		}

		/// <summary>
		/// Only headers with an alternate bracket parent are included, and the value is the
		/// parent's Code, not its ID.
		/// </summary>
		public Dictionary<int, string> GetRebateIDToParentNameForProject(int projectID)
		{
			string parentIDQuery = string.Format(@"select [ID], (select parent.[Code] from [dbo].[RBTMasterHeader] parent where parent.[ID] = child.[AlternateBracketMasterHeaderID]) as ParentName
                        from [dbo].[RBTMasterHeader] child
                        where child.[AlternateBracketMasterHeaderID] is not null
                        and [SetupID] = {0}", projectID);
			var parentIDToNameDataTable = RebatesConnection.DataTable(parentIDQuery);
			return parentIDToNameDataTable.ToDictionary<int, string>("ID", "ParentName");
		}

		/// <summary>
		/// Sets MappedToName on the RBTMapping row with the given ID, passing the new value as a
		/// parameter.
		/// </summary>
		public void UpdateMapping(System.Guid mappingGuid, string newValue)
		{
			var parameters = new List<SqlParameter> {
				new SqlParameter { ParameterName = "@newValue", Value = newValue }
			};

			string update = string.Format("update RBTMapping set MappedToName = @newValue where ID = '{0}'", mappingGuid);

			RebatesConnection.Run(update, parameters.ToArray());
		}

		/// <summary>
		/// Finds tables with a column named oldColumnName of the given data type, falling back to
		/// the name alone when none match, then renames the column only in tables listed in
		/// projectTableNames.
		/// </summary>
		public void UpdateTableSchema(string oldColumnName, string newColumnName, string dataType, List<string> projectTableNames)
		{
			var tableNames = RebatesConnection.List<string>("select TABLE_NAME from INFORMATION_SCHEMA.COLUMNS where COLUMN_NAME = @columnName and DATA_TYPE = @dataType",
				new SqlParameter("@columnName", oldColumnName ?? string.Empty),
				new SqlParameter("@dataType", dataType ?? string.Empty));

			if (tableNames == null || tableNames.Count == 0)
			{
				tableNames = RebatesConnection.List<string>("select TABLE_NAME from INFORMATION_SCHEMA.COLUMNS where COLUMN_NAME = @columnName",
					new SqlParameter("@columnName", oldColumnName ?? string.Empty));
			}

			foreach (string tableName in tableNames)
			{
				if (projectTableNames.Contains(tableName))
				{
					// Skips tables that already have newColumnName, so running the rename again
					// does not make sp_rename fail.
					if (!RebatesConnection.Boolean(@"
                                            select convert(bit, count(*))
                                            from INFORMATION_SCHEMA.COLUMNS
                                            where
                                                TABLE_NAME = @tableName and
                                                COLUMN_NAME = @columnName",
						new SqlParameter("@tableName", tableName),
						new SqlParameter("@columnName", newColumnName)))
					{
						RebatesConnection.Run("exec sp_rename @objectName, @newName, 'COLUMN'",
							new SqlParameter("@objectName", tableName + "." + oldColumnName),
							new SqlParameter("@newName", newColumnName ?? string.Empty));
					}
				}
			}
		}

		/// <summary>
		/// ProRata takes precedence over Retrospective. Otherwise a non-zero CalculationTypeID
		/// labels the range by percentage growth, and zero labels it by amount.
		/// </summary>
		public static string GetBracketName(ITransaction transaction, RBTBracketHeader bracketHeader, RBTBracketDetail bracketDetail)
		{
			if (transaction.ProRata)
			{
				return "Retrospective & ProRata";
			}
			else if (transaction.Retrospective)
			{
				return "Retrospective";
			}

			if (bracketHeader.CalculationTypeID != 0)
			{
				// Example: growth from null to 12.5 gives "Baseline - 12.50".
				return (bracketDetail.PercentageGrowthFrom.HasValue ? bracketDetail.PercentageGrowthFrom.Value.ToString("0.00") : "Baseline") + " - " + (bracketDetail.PercentageGrowthTo.HasValue ? bracketDetail.PercentageGrowthTo.Value.ToString("0.00") : "MAX");
			}

			// Example: amounts 100 to null give "100.00 - MAX".
			return (bracketDetail.BracketFromAmount.HasValue ? bracketDetail.BracketFromAmount.Value.ToString("0.00") : "MIN") + " - " + (bracketDetail.BracketToAmount.HasValue ? bracketDetail.BracketToAmount.Value.ToString("0.00") : "MAX");
		}
	}
}
