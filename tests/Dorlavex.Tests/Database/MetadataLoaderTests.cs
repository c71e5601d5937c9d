/*
 * Runs the database metadata loaders against a fake SQL connection that acts as a built finance
 * database. Each query is answered by the canned table its SQL starts with, and other connection
 * methods get fixed answers. Chosen query prefixes can be made to fail. The loaders are created
 * and run by reflection in dependency order: dimension properties feed dimensions, and measures
 * and dimensions feed streams. The tests then check the loaded model and its fallbacks when
 * queries fail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Dorlavex.Database.Metadata;
using Shared.Sql;
using Xunit;

namespace Dorlavex.Tests.Database
{
    public class MetadataLoaderTests
    {
        /// <summary>
        /// A fixed GlobalID stored as text in the Branch row, so the test can check that it is
        /// parsed back to the same Guid.
        /// </summary>
        private static readonly Guid AccountId = Guid.Parse("0b7f6a52-93d4-4c55-9d5e-3f1f0ad7c0a1");

        private static DataTable Table(string columns, params object[][] rows)
        {
            // Each column takes the type of its first non-null value, as SQL Server's columns would.
            var table = new DataTable();
            // The column list is one comma-separated string, so names are trimmed of the spaces
            // after each comma.
            var names = columns.Split(',');
            for (var i = 0; i < names.Length; i++)
                table.Columns.Add(names[i].Trim(), rows.Select(r => r[i]).FirstOrDefault(v => v != DBNull.Value)?.GetType() ?? typeof(string));
            foreach (var row in rows)
                table.Rows.Add(row);
            return table;
        }

        // A built finance database: the tables the loaders read, keyed by the start of their query.
        private static readonly Dictionary<string, Func<DataTable>> Tables = new Dictionary<string, Func<DataTable>>
        {
            ["SELECT BranchID, ID, Name, Format, FormatStr, ExternalLink, HideCode FROM CategoryType WHERE TextStyle IS NULL"] = () =>
                Table("BranchID, ID, Name, Format, FormatStr, ExternalLink, HideCode", new object[] { 1, 10, "Region->Name", 1, "", "", false }),
            ["SELECT ID, GlobalID, Name, ExternalLink, ParentPillarID, HideCode, Format FROM Branch"] = () =>
                Table("ID, GlobalID, Name, ExternalLink, ParentPillarID, HideCode, Format",
                    new object[] { 1, AccountId.ToString(), "Account", "", -1, false, 1 },
                    new object[] { 2, DBNull.Value, "Account Group", "https://wiki.test/group", 1, true, 2 }),
            ["SELECT ID, Name, Source, FormatStr FROM Functions"] = () => Table("ID, Name, Source, FormatStr",
                new object[] { 5, "Sales", "[Sales]", "#,##0" }, new object[] { 6, "Rate", "(FX)", DBNull.Value }),
            ["SELECT ID, Name, MinDate, MaxDate"] = () => Table("ID, Name, MinDate, MaxDate, TransactionCount, IsBalance",
                new object[] { 1, "Balance Sheet", new DateTime(2023, 1, 1), new DateTime(2024, 6, 30), 10, true },
                new object[] { 2, "Trial Balance", DBNull.Value, DBNull.Value, 0, false },
                new object[] { 3, "Budget", new DateTime(2024, 1, 1), new DateTime(2024, 12, 31), 5, false }),
            ["SELECT StreamID, DimensionID, IsMapped FROM [StreamDimension]"] = () => Table("StreamID, DimensionID, IsMapped",
                new object[] { 1, 1, true }, new object[] { 1, 2, false }, new object[] { 3, 1, true }),
            ["SELECT StreamID, MeasureID, IsMapped FROM [StreamMeasure]"] = () => Table("StreamID, MeasureID, IsMapped",
                new object[] { 1, 5, true }, new object[] { 3, 5, false }),
            ["SELECT ID, Name, Format, FormatStr FROM QuantaCategoryHeader"] = () => Table("ID, Name, Format, FormatStr", new object[] { 20, "Invoice", 1, DBNull.Value }),
        };

        /// <summary>
        /// Every query whose SQL starts with one of failingQueries throws SqlExecutionException,
        /// before the method is even looked at.
        /// </summary>
        private static FakeSqlConnection Database(params string[] failingQueries)
        {
            var fake = new FakeSqlConnection();
            fake.Answer = (method, args) =>
            {
                var sql = args.FirstOrDefault() as string;
                if (failingQueries.Any(q => sql?.StartsWith(q) == true))
                    throw new SqlExecutionException(sql, null);
                switch (method)
                {
                    // Only Branch has GlobalID; no table has SortOrder or ExternalLink columns.
                    case "ColumnExists": return (string)args[0] == "Branch" && (string)args[1] == "GlobalID";
                    // The Branch query returns ID 2 and any other list query returns ID 3. In the
                    // first test this matches dimension 2 (Account Group) and stream 3 (Budget),
                    // which are the ones expected to be suppressed.
                    case "List": return sql.Contains("Branch") ? new List<int> { 2 } : new List<int> { 3 };
                    // The finance design held in the ProjectVersion option.
                    case "ExecuteScalar":
                        // In the design, Budget is both balance and statistical, and the test
                        // expects that stream's type to be StatisticalBalance.
                        return "{\"Streams\":[{\"Title\":\"Balance Sheet\"},{\"Title\":\"Budget\",\"IsBalance\":true,\"IsStatistical\":true}]}";
                    case "DataTable":
                        // The trimmed SQL must start with exactly one key; SingleOrDefault throws
                        // if two keys match. A query that matches no key fails like a database
                        // error.
                        var table = Tables.Where(t => sql.Trim().StartsWith(t.Key)).Select(t => t.Value).SingleOrDefault();
                        return table?.Invoke() ?? throw new SqlExecutionException(sql, null);
                }
                // Any other connection method gets null.
                return null;
            };
            return fake;
        }

        // The loaders are internal to Dorlavex.Database (DatabaseMetadata runs them in this order).
        private static List<T> Run<T>(string loader, params object[] args)
        {
            // The type is looked up by name in the Dorlavex.Database assembly and built even if
            // its constructor is not public; Load is then invoked and its result cast to a list.
            var type = typeof(Measure).Assembly.GetType("Dorlavex.Database.Metadata.Loader." + loader, true);
            var instance = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
            return (List<T>)type.GetMethod("Load").Invoke(instance, null);
        }

        private static (List<Dimension> Dimensions, List<Measure> Measures, List<Stream> Streams) Load(FakeSqlConnection database)
        {
            var connection = database.Connection;
            var dimensionProperties = Run<DimensionProperty>("DimensionPropertyMetadataLoader", connection);
            // "Code" is mapped to "Account code", which is why the Account dimension's first
            // property title comes out as "Account code".
            var synonyms = new Dictionary<string, string> { ["Code"] = "Account code" };
            var dimensions = Run<Dimension>("DimensionMetadataLoader", connection, synonyms, dimensionProperties);
            // The only scalar passed is FX (ID 1), so the "Rate" function, whose source is "(FX)",
            // is the one measure expected to be scalar.
            var measures = Run<Measure>("MeasureMetadataLoader", connection, new[] { new Scalar(1, "FX") });
            return (dimensions, measures, Run<Stream>("StreamMetadataLoader", connection, measures, dimensions, true));
        }

        [Fact]
        public void MetadataIsLoadedFromABuiltDatabase()
        {
            var database = Database();
            var (dimensions, measures, streams) = Load(database);

            // The Account dimension, Branch row 1, has Format 1 and is expected as Text. Its
            // CategoryType "Region->Name" is expected to show as "Region Name".
            var account = dimensions[0];
            Assert.Equal(AccountId, account.GlobalID);
            Assert.Equal(new[] { "Account code", "Region Name" }, account.Properties.Select(p => p.Title));
            Assert.Equal(Property.DataType.Text, account.Type);
            var group = dimensions[1];
            // Account Group's ParentPillarID 1 should resolve to the name "Account", its Format 2
            // to Number, and List's ID 2 should mark it suppressed.
            Assert.Equal(("Account", true, Property.DataType.Number), (group.Parent, group.IsSuppressed, group.Type));
            // The Branch row's ExternalLink should become the group's single link.
            Assert.Equal("https://wiki.test/group", group.Links.List.Single().Value);

            Assert.Equal(new[] { false, true }, measures.Select(m => m.IsScalar));
            // Rate's FormatStr is DBNull, and the test expects an empty string rather than null.
            Assert.Equal("", measures[1].Format);
            // The QuantaCategoryHeader row also has a null FormatStr, and its property is expected
            // with an empty format.
            Assert.Equal(string.Empty, Run<Property>("PropertyMetadataLoader", database.Connection).Single().Format);

            var byName = streams.ToDictionary(s => s.Name);
            Assert.Equal(new[] { "BalanceSheet", "Variance", "StatisticalBalance" }, streams.Select(s => s.Type));
            Assert.True(byName["Budget"].IsSuppressed);
            // Trial Balance (stream 2) has no StreamDimension rows, and the test expects it to
            // hold the very same dictionary object as Balance Sheet.
            Assert.Same(byName["Balance Sheet"].Dimensions, byName["Trial Balance"].Dimensions);
            // Balance Sheet's row for dimension 2 is IsMapped false, and that flag must survive
            // the load.
            Assert.False(byName["Balance Sheet"].Dimensions[2].IsMapped);
            // Budget's row for measure 5 is IsMapped false, and that flag must survive the load.
            Assert.False(byName["Budget"].Measures[5].IsMapped);
            // Streams are ordered by SortOrder; Functions has no SortOrder column, so measures aren't.
            Assert.Contains(database.Calls, c => c.Sql?.EndsWith("FROM Streams  ORDER BY SortOrder") == true);
            // The Functions query must be sent with no ORDER BY, because the fake reports no
            // SortOrder column.
            Assert.Contains(database.Calls, c => c.Sql?.Trim() == "SELECT ID, Name, Source, FormatStr FROM Functions");
        }

        [Fact]
        public void OptionalQueriesThatFailFallBackInsteadOfAbortingTheLoad()
        {
            // The prefixes break the StreamDimension and StreamMeasure reads, queries starting
            // "SELECT ID FROM", and the Functions read. The load should still finish, with no
            // measures and nothing suppressed.
            var (dimensions, measures, streams) = Load(Database("SELECT StreamID", "SELECT ID FROM", "SELECT ID, Name, Source"));

            Assert.Empty(measures);
            Assert.DoesNotContain(dimensions, d => d.IsSuppressed);
            Assert.DoesNotContain(streams, s => s.IsSuppressed);
            // Every dimension counts as mapped to every stream when the mapping can't be read.
            Assert.All(streams, s => Assert.True(s.Dimensions.Values.All(d => d.IsMapped) && s.Dimensions.Count == 2));
        }
    }
}
