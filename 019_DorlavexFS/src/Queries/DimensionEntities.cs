/*
 * Builds the T-SQL text that lists the distinct entity values of one dimension for a chosen set of
 * streams, along with predicates that pick streams by their Type. Callers choose streams either by
 * a predicate over the metadata or by explicit IDs. Both paths end in the GetSql overload that
 * takes an int and an ID list. That overload joins the dimension's Entity_ table to both the
 * Quanta and QuantaB tables and unions the two results. GetAccountsListSql reuses that builder for
 * the Account dimension with a wider select list.
 */
using Dorlavex.Database.Metadata;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Dorlavex.FS.Queries
{
	public static class DimensionEntities
	{
		public static bool IsProfitAndLossStream(Stream stream) => stream.Type == "ProfitAndLoss";
		public static bool IsBalanceSheetStream(Stream stream) => stream.Type == "BalanceSheet";

		/// <summary>
		/// Cash flow draws on both balance sheet and profit and loss streams, so a stream counts if
		/// it matches either type.
		/// </summary>
		public static bool IsCashFlowStream(Stream stream) => IsBalanceSheetStream(stream) || IsProfitAndLossStream(stream);

		public static string GetSql(DatabaseMetadata metadata, int dimensionID, Func<Stream, bool> streamSelector, string databaseName = null)
		{
            return GetSql(dimensionID, metadata.Streams.Where(streamSelector).Select(s => s.ID), databaseName: databaseName);
		}

		public static string GetSql(DatabaseMetadata metadata, string dimensionName, Func<Stream, bool> streamSelector, string databaseName = null)
		{
			// Single throws when no dimension, or more than one, matches the name ignoring case.
			var dimensionId = metadata.Dimensions.Single(s => s.Name.CaseInsensitiveEquals(dimensionName)).ID;
			return GetSql(dimensionId, metadata.Streams.Where(streamSelector).Select(s => s.ID), databaseName: databaseName);
		}

		public static string GetSql(int dimensionId, IEnumerable<int> streamIds, string selectColumnsSql = null, string databaseName = null)
		{
			// With a database name, every table is qualified as [name].[dbo]. and any ] in the
			// name is doubled so the name stays inside the brackets; with null, the tables resolve
			// in the connection's current database.
			var databaseNameSql = databaseName == null ? "" : $"[{databaseName.Replace("]", "]]")}].[dbo].";
			var selectSql = selectColumnsSql ?? "select e.[LinkField]";
			var joinSql = $" join {databaseNameSql}[Entity_{dimensionId}] e on q.[Branch_{dimensionId}] = e.[ID]";
			// Stream IDs are joined as a comma list, so IDs 3 and 7 give in (3,7); an empty list
			// produces in (), which SQL Server does not accept.
			var whereSql = $" where q.[StreamsID] in ({string.Join(",", streamIds)}) and e.[LinkField] <> '###'";
			// union, unlike union all, removes duplicate rows, so a value found in many rows or in
			// both tables comes back once.
			return $"{selectSql} from {databaseNameSql}[Quanta] q{joinSql}{whereSql} union " +
				$"{selectSql} from {databaseNameSql}[QuantaB] q{joinSql}{whereSql}";
		}

		public static string GetAccountsListSql(DatabaseMetadata metadata, Func<Stream, bool> streamSelector = null)
		{
			// Single throws unless exactly one dimension is named Account, ignoring case.
			var accountDimension = metadata
				.Dimensions
				.Single(s => s.Name.CaseInsensitiveEquals("Account"));

			// A null selector means every stream in the metadata.
			var streams = streamSelector == null ? metadata.Streams : metadata.Streams.Where(streamSelector);
			return GetSql(accountDimension.ID, streams.Select(s => s.ID), GetAccountsListSelectSql(accountDimension));
		}

		/// <summary>
		/// Produces select e.[LinkField] [AccountId] followed by one e.[Cat_&lt;id&gt;] column per
		/// property, aliased with ~~ before the property name; a property with ID 5 named Region
		/// gives e.[Cat_5] [~~Region]. Properties named exactly IsCash or Code are left out.
		/// </summary>
		static string GetAccountsListSelectSql(Dimension dimension)
		{
			return string.Join(", ", new[]{
				"select e.[LinkField] [AccountId]"
			}.Concat(
				dimension
					.Properties
					.Where(p => p.Name != "IsCash" && p.Name != "Code")
					.Select(p => $"e.[Cat_{p.ID}] [~~{p.Name}]")
			));
		}
	}
}
