/*
 * Builds count-measure SQL through query builders that are reached only by reflection, via the
 * New, Call, Get and ToSql helpers. Stub flags, formats and a month period feed the builders, and
 * a RealProxy connection records lookup SQL and answers it with fixed IDs. The tests cover a total
 * query whose code selection is resolved to entity IDs before the main SQL is built, and a
 * calculated measure formula being expanded. They also cover division guarding in
 * EscapeDivideByZero and the variance expression for calculated measures.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Dorlavex.Database.Metadata;
using Dorlavex.Query;
using Dorlavex.Query.QueryProcessing;
using Dorlavex.QueryModels;
using Shared.Sql.Connection;
using Xunit;

namespace Dorlavex.Tests.Query
{
    public class CountMeasureSqlTests
    {
        /// <summary>
        /// Dimension ID 3 gives the entity table name Entity_3. Sales and Qty are scalar measures
        /// with matching scalars, and period type -2 is the one MonthPeriod reports.
        /// </summary>
        private static DatabaseMetadata Metadata()
        {
            var metadata = new DatabaseMetadata { DatabaseName = "Cube1" };
            metadata.Dimensions.Add(new Dimension { ID = 3, Name = "Customer", ParentID = -1, Properties = new List<Property> { new Property("Code", "Text", 1) { Title = "Code" } } });
            metadata.Streams.Add(new Stream { ID = 1, Name = "Actual" });
            metadata.Measures.Add(new Measure { ID = 5, Name = "Sales", Source = "Sales", IsScalar = true });
            metadata.Measures.Add(new Measure { ID = 6, Name = "Qty", Source = "Qty", IsScalar = true });
            metadata.Scalars.Add(new Scalar(15, "Sales"));
            metadata.Scalars.Add(new Scalar(16, "Qty"));
            metadata.PeriodTypes.Add(new PeriodType(-2, "Month", 0, 0, 12));
            return metadata;
        }

        [Fact]
        public void TotalQueryWithSelectionAndPeriodBecomesSql()
        {
            QueryXml queryXml = new QueryXmlBuilder()
                .WithMode("Total")
                .WithDimension("Customer")
                .WithCodeProperty("Customer")
                .WithStream("Actual")
                .WithMeasure("Sales")
                .AddSelection(new QueryXml.Criteria
                {
                    Condition = QueryXml.Condition.Equal,
                    Dimension = "Customer",
                    Entities = { new QueryXml.Entity("O'Neil") },
                    Type = QueryXml.CriteriaType.CodeList
                });
            var metadata = Metadata();
            // Every List or IntList call answers with a copy of [42], so the selection resolves to
            // entity ID 42.
            var connection = new RecordingConnection(new List<int> { 42 });

            // The lookup helper is built first because the formatting provider takes it as its
            // last constructor argument.
            var lookupHelper = New("QueryProcessing.CountMeasures.QueryBuilderImplementations.MetadataLookupHelper", metadata);
            var formatting = New("MeasureFormatting.MeasureFormattingProvider", 1, 1, new NoUserFormats(), lookupHelper);
            // GenerateQuery gets the query, the metadata, the January to March period, a separate
            // date, a null argument, the formatting provider and the flags, in that order.
            var result = Call(New("QueryProcessing.CountMeasures.CountMeasureQueryConstructor", connection.Proxy), "GenerateQuery",
                queryXml, metadata, new MonthPeriod(new DateTime(2024, 1, 1), new DateTime(2024, 3, 31)), new DateTime(2024, 6, 15), null, formatting, new Flags());

            // The selection is resolved against the entity table, its value one escaped literal.
            var lookup = Assert.Single(connection.Sql);
            // The table name comes from dimension ID 3, and the code's apostrophe is doubled
            // inside one quoted literal.
            Assert.Contains("[Cube1]..[Entity_3]", lookup);
            Assert.Contains("('O''Neil')", lookup);

            var mainSql = ToSql(Get(result, "MainSql"));
            // The main SQL filters on the ID the recording connection returned, not on the code
            // text, which the next checks confirm is absent.
            Assert.Contains("[Entity_3].ID in (42)", mainSql);
            Assert.Contains("between   276   and   278", mainSql);
            Assert.DoesNotContain("O'Neil", mainSql);
            Assert.NotEmpty(ToSql(Get(result, "TotalSql")));
        }

        [Fact]
        public void CalculatedMeasureFormulaExpandsIntoGuardedSums()
        {
            var metadata = Metadata();
            // The source formula names the Sales and Qty measures and a period-count placeholder
            // that must be replaced.
            var measure = new Measure { ID = 7, Name = "Price", Source = "Sales/Qty*{PERIOD_COUNT}" };
            metadata.Measures.Add(measure);

            var month = new Moment(metadata.PeriodTypes[0], new DateTime(2024, 3, 1));
            // ForSingleMoment is static, so it is invoked with a null target.
            var range = QueryAssembly.GetType("Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange.PeriodStartAndEnd", true)
                .GetMethod("ForSingleMoment", BindingFlags.Static | BindingFlags.Public).Invoke(null, new object[] { month });
            var placeholders = New("QueryProcessing.CountMeasures.Measures.ReplacePeriodBasedPlaceholders", range);
            var request = New("QueryProcessing.CountMeasures.Measures.GetExpressionForCalculatedMeasureQuery");
            // The request type is reached only by name, so its Measure property is set through
            // reflection.
            request.GetType().GetProperty("Measure").SetValue(request, measure);
            var sql = ToSql(Call(New("QueryProcessing.CountMeasures.Measures.GetExpressionForCalculatedMeasure", metadata, placeholders), "Handle", request));

            // These checks are case-sensitive. They show that no upper-case SALES or QTY and no
            // placeholder remain, and that the upper-cased SQL contains NULLIF.
            Assert.DoesNotContain("SALES", sql);
            Assert.DoesNotContain("QTY", sql);
            Assert.DoesNotContain("{PERIOD_COUNT}", sql);
            Assert.Contains("NULLIF", sql.ToUpperInvariant());
        }

        /// <summary>
        /// Only the operand to the right of each '/' is wrapped in nullif(...,0), including a unary
        /// minus. In a/b/c both divisors are wrapped, and a surrounding isnull call keeps its
        /// shape.
        /// </summary>
        [Theory]
        [InlineData("a/b*c", "a/(nullif(b,0))*c")]
        [InlineData("a/b-c", "a/(nullif(b,0))-c")]
        [InlineData("a/-b+c", "a/(nullif(-b,0))+c")]
        [InlineData("a/b/c", "a/(nullif(b,0))/(nullif(c,0))")]
        [InlineData("isnull(a/b,0)", "isnull(a/(nullif(b,0)),0)")]
        public void OnlyTheDenominatorIsGuarded(string sql, string expected)
        {
            // EscapeDivideByZero is public and static, so unlike the builders it is called
            // directly.
            Assert.Equal(expected, SQLUtilities.EscapeDivideByZero(sql));
        }

        [Fact]
        public void VarianceOfCalculatedMeasureSubtractsTheWholePreviousFormula()
        {
            var scalarType = QueryAssembly.GetType("Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars.Scalar", true);
            // Builds a Dictionary<string, Scalar> by reflection because Scalar is reached only by
            // name. The values are null, and the expected output depends only on the keys.
            var scalars = (System.Collections.IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(string), scalarType));
            // Sales is a prefix of SalesTax; the expected result shows that each name is replaced
            // whole, not as part of a longer one.
            scalars.Add("SalesTax", null);
            scalars.Add("Sales", null);
            var factory = QueryAssembly.GetType("Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.Construction.VarianceBaseExpressionFactory", true);

            // The factory method is private and static, hence NonPublic and a null target.
            var sql = factory.GetMethod("CreateVarianceBaseExpressionForCalculatedMeasures", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { "Sales-SalesTax", scalars });

            // Each name gets a Current_ or Previous_ prefix, and each copy of the formula is
            // bracketed, so the subtraction applies to the whole previous formula.
            Assert.Equal("(Current_Sales-Current_SalesTax)-(Previous_Sales-Previous_SalesTax)", sql);
        }

        // The query builders are internal to Dorlavex.Query (which can't open its internals to the
        // tests: its IsExternalInit would clash with 040's), so they are reached by reflection.
        private static readonly Assembly QueryAssembly = typeof(IQueryFlags).Assembly;

        /// <summary>
        /// Prefixes "Dorlavex.Query." to the name, throws if the type is missing, and also accepts
        /// non-public constructors matching the arguments.
        /// </summary>
        private static object New(string typeName, params object[] args) =>
            Activator.CreateInstance(QueryAssembly.GetType("Dorlavex.Query." + typeName, true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

        /// <summary>
        /// Finds the method by name alone, so the name must be unique on the target's type.
        /// </summary>
        private static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);

        private static object Get(object target, string property) =>
            target.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

        /// <summary>
        /// The builders return query fragments; the static ForQueryFragment turns one into SQL
        /// text.
        /// </summary>
        private static string ToSql(object fragment) =>
            (string)QueryAssembly.GetType("Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.ConvertQueryFragmentToString", true)
                .GetMethod("ForQueryFragment", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, new[] { fragment });

        /// <summary>
        /// Every flag is false, so none of the optional query behaviours are switched on.
        /// </summary>
        private class Flags : IQueryFlags
        {
            public bool IsAnalyticsExpressionParsingDisabled => false;
            public bool IsAnalyticsMultipleTransGuardDisabled => false;
            public bool IsFsLicense => false;
            public bool IsFSApp => false;
            public bool IsFSInverseVariance => false;
            public bool IsFSHybridStreams => false;
            public bool IsFSTrialBalance2 => false;
            public bool IsNewGenChartsEnabled => false;
            public bool ShouldAvoidSummaryViews => false;
        }

        /// <summary>
        /// Returns null for every user and measure, so no user format replaces the measure's own.
        /// </summary>
        private class NoUserFormats : IUserMeasureFormattingProvider
        {
            public string CachedFindFormatStringForDatabaseUserMeasure(int databaseID, int userID, string measure) => null;
        }

        /// <summary>
        /// Only the current start and end are set. Offsets are off, there is no previous period,
        /// and PeriodTypeID -2 matches the Month period type in Metadata.
        /// </summary>
        private class MonthPeriod : IDefinedPeriod
        {
            public MonthPeriod(DateTime start, DateTime end)
            {
                CurrentStartActual = start;
                CurrentEndActual = end;
            }

            public DateTime? CurrentEndActual { get; }
            public bool CurrentEndIsOffset => false;
            public int? CurrentEndOffset => null;
            public string CurrentEndOffsetType => null;
            public DateTime? CurrentStartActual { get; }
            public bool CurrentStartIsOffset => false;
            public int? CurrentStartOffset => null;
            public string CurrentStartOffsetType => null;
            public bool IsReversed => false;
            public int PeriodTypeID => -2;
            public DateTime? PreviousEndActual => null;
            public bool PreviousEndIsOffset => false;
            public int? PreviousEndOffset => null;
            public string PreviousEndOffsetType => null;
            public DateTime? PreviousStartActual => null;
            public bool PreviousStartIsOffset => false;
            public int? PreviousStartOffset => null;
            public string PreviousStartOffsetType => null;
            public string CurrentStartPeriodName { get; set; }
            public string CurrentEndPeriodName { get; set; }
            public string PreviousStartPeriodName { get; set; }
            public string PreviousEndPeriodName { get; set; }
            public DateTime? BudgetEndActual { get; set; }
            public bool? BudgetEndIsOffset { get; set; }
            public int? BudgetEndOffset { get; set; }
            public int? BudgetEndOffsetPeriodTypeID { get; set; }
            public string BudgetEndOffsetType { get; set; }
            public string BudgetEndPeriodName { get; set; }
            public DateTime? BudgetStartActual { get; set; }
            public bool? BudgetStartIsOffset { get; set; }
            public int? BudgetStartOffset { get; set; }
            public int? BudgetStartOffsetPeriodTypeID { get; set; }
            public string BudgetStartOffsetType { get; set; }
            public string BudgetStartPeriodName { get; set; }
        }

        /// <summary>
        /// A connection that records the SQL sent to List and answers it with fixed IDs.
        /// </summary>
        private class RecordingConnection : RealProxy
        {
            /// <summary>
            /// The IDs returned for every recorded call; each answer is a fresh copy of this list.
            /// </summary>
            private readonly List<int> _ids;

            /// <summary>
            /// The proxy is created for IWrappedDBConnection, so every call made through Proxy
            /// arrives in Invoke.
            /// </summary>
            public RecordingConnection(List<int> ids) : base(typeof(IWrappedDBConnection))
            {
                _ids = ids;
            }

            public List<string> Sql { get; } = new List<string>();

            public IWrappedDBConnection Proxy => (IWrappedDBConnection)GetTransparentProxy();

            /// <summary>
            /// Any call other than List or IntList throws NotSupportedException, so the test fails
            /// if the builder uses the connection in any other way.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName != "List" && call.MethodName != "IntList")
                {
                    throw new NotSupportedException(call.MethodName);
                }

                // The first argument is taken as the SQL text, and it is kept in call order.
                Sql.Add((string)call.Args[0]);
                // Returns a new copy of the IDs each time, so a caller that changes its list does
                // not change later answers.
                return new ReturnMessage(new List<int>(_ids), null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
