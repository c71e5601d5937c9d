/*
 * Builds a serializable per-user view of one database's metadata. The constructor copies database
 * and user fields, narrows dimensions, properties, measures and streams by the user's split XML,
 * and resolves each defined period into spans against a given date. For finance databases it also
 * loads statements, custom dimensions, budget mappings and layouts through the passed services.
 * The Set helpers share state on the instance, so their order matters: ID and UserID come first,
 * and Statements must exist before SetCustomDimensions. Lookup helpers then pick fallback
 * dimensions, properties and measures, and ToJson serializes the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dorlavex.Database.Metadata;
using Dorlavex.FS;
using Dorlavex.FS.Handlers.GetBudgetMappingsByDatabaseID;
using Dorlavex.FS.Handlers.GetCustomSortOrderByStatementID;
using Dorlavex.FS.Handlers.GetStatementsWithDetailsByDatabaseID;
using Dorlavex.FS.Handlers.StatementLayout;
using Dorlavex.FS.Models;
using Dorlavex.Identity;
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.Master.Loaders;
using Dorlavex.QueryModels;
using Dorlavex.Query;
using Dorlavex.Query.Extensions;

using Newtonsoft.Json;
using DefinedPeriodType = Dorlavex.Query.Constants.PeriodType;

namespace Dorlavex.Models.Master
{
    [Serializable]
    public class UserDatabaseMetadata : IUserDatabaseMetadata
    {
        /// <summary>
        /// One defined period resolved into date spans. Current, Variance and Budget stay null when
        /// the period's type is unavailable, and Budget also stays null when the period has no
        /// budget association.
        /// </summary>
        [Serializable]
        public class Period
        {
            public PeriodSpan Current { get; set; }
            public int ID { get; set; }
            public string Name { get; set; }

            /// <summary>
            /// Serialized through GlobalIdentifierNullableConverter&lt;UserId&gt; rather than as a
            /// plain nullable integer.
            /// </summary>
            [JsonConverter(typeof(GlobalIdentifierNullableConverter<Identity.UserId>))]
            public int? UserID { get; set; }

            public PeriodSpan Variance { get; set; }
            public PeriodSpan Budget { get; set; }

            public Period()
            {
                ;
            }
        }

        /// <summary>
        /// Start and end of a span, with their offset settings. Type is "Year", "Month", "Day" or
        /// "Custom", and CustomPeriodType is filled only for "Custom".
        /// </summary>
        [Serializable]
        public class PeriodSpan
        {
            public string CustomEnd { get; private set; }
            public string CustomPeriodType { get; internal set; }
            public string CustomStart { get; private set; }
            public int EndDay { get; private set; }
            public bool EndIsOffset { get; internal set; }
            public int EndMonth { get; private set; }
            public int EndOffset { get; internal set; }
            public int EndOffsetPeriodTypeID { get; private set; }
            public string EndOffsetType { get; private set; }
            public int EndYear { get; internal set; }
            public bool IsReversed { get; set; }
            public int StartDay { get; private set; }
            public bool StartIsOffset { get; internal set; }
            public int StartMonth { get; private set; }
            public int StartOffset { get; internal set; }
            public int StartOffsetPeriodTypeID { get; internal set; }
            public string StartOffsetType { get; internal set; }
            public int StartYear { get; internal set; }
            public string Type { get; set; }

            /// <summary>
            /// Takes the start fields from start.Start and the end fields from end.End, so a span
            /// runs from the beginning of the start moment to the finish of the end moment. The
            /// Custom start and end names come from each moment's Name.
            /// </summary>
            public void SetFromMetadataMoments(Moment start, Moment end)
            {
                this.StartYear = start.Start.Year;
                this.StartMonth = start.Start.Month;
                this.StartDay = start.Start.Day;

                this.StartIsOffset = start.IsOffset;
                this.StartOffset = start.Offset;
                this.StartOffsetType = start.OffsetType;
                this.StartOffsetPeriodTypeID = start.OffsetPeriodTypeID;
                this.CustomStart = start.Name;

                this.EndYear = end.End.Year;
                this.EndMonth = end.End.Month;
                this.EndDay = end.End.Day;

                this.EndIsOffset = end.IsOffset;
                this.EndOffset = end.Offset;
                this.EndOffsetType = end.OffsetType;
                this.EndOffsetPeriodTypeID = end.OffsetPeriodTypeID;
                this.CustomEnd = end.Name;
            }
        }

        [Serializable]
        public class User
        {
            /// <summary>
            /// Serialized through GlobalIdentifierConverter&lt;UserId&gt; rather than as a plain
            /// integer.
            /// </summary>
            [JsonConverter(typeof(GlobalIdentifierConverter<Identity.UserId>))]
            public int ID { get; set; }
            public string Name { get; set; }
        }

        [Serializable]
        public class CustomDimension
        {
            public string DimensionName { get; set; }

            public bool HasCustomSortOrder { get; set; }
        }

        /// <summary>
        /// Chains to this() so the collections exist before the Set helpers add to them.
        /// SetMeasures and SetDimensionsAndProperties add into those lists and dictionaries instead
        /// of replacing them.
        /// </summary>
        public UserDatabaseMetadata(UserDatabase userDatabase, DatabaseMetadata databaseMetadata, DateTime offsetFromDate, IStatementsService statementsService, IBudgetMappingsService budgetMappingsService, IStatementLayoutsService statementLayoutsService)
            : this()
        {
            this.DefaultPeriod = userDatabase.DefaultPeriod.Name;
            this.ID = userDatabase.Database.ID;
            this.VersionID = userDatabase.Database.VersionID;

            this.IsAvailable = databaseMetadata.IsAvailable;
            this.IsSearch = databaseMetadata.IsSearch;
            this.IsSingle = databaseMetadata.IsSingle;
            this.IsFinance = databaseMetadata.IsFinance;

            this.MaxYear = databaseMetadata.MaxDate.Year;
            this.MinYear = databaseMetadata.MinDate.Year;

            this.Name = userDatabase.Database.DisplayName;

            this.LastBuilt = databaseMetadata.LastBuilt;
            this.LastAccessed = userDatabase.Database.LastAccessed;
            this.LastVerified = userDatabase.Database.LastVerified;
            this.IsSuspended = userDatabase.Database.IsSuspended;

            // UserID must be set here, before SetStreams and SetStatementAndDetails read it.
            this.UserID = userDatabase.UserID;

            this.Status = userDatabase.Database.Status;

            // One split XML restricts dimensions, measures and streams alike. A null value means
            // the user has no restriction.
            var splitXml = userDatabase.SplitXml;

            this.SetDimensionsAndProperties(databaseMetadata, splitXml);
            this.SetMeasures(databaseMetadata, splitXml);
            this.SetStreams(databaseMetadata, splitXml);
            this.SetPeriods(userDatabase, databaseMetadata, offsetFromDate);
            this.SetPeriodTypes(databaseMetadata);

            // For non-finance databases, Statements, BudgetMappings, StatementLayouts,
            // AdditionalDimensionsForCustomStatement and RetainedEarningsCode stay null.
            if (this.IsFinance)
            {
                this.RetainedEarningsCode = databaseMetadata.RetainedEarningsCode;

                // Must run before SetCustomDimensions, which looks statements up by name in
                // Statements.
                this.SetStatementAndDetails(statementsService);
                this.SetCustomDimensions(databaseMetadata, statementsService);
                this.SetBudgetMappings(budgetMappingsService);
                this.SetStatementLayouts(statementLayoutsService);
            }

            // Lists every user attached to the database, including this one, sorted by name.
            foreach (var user in userDatabase.Database.UserDatabases.Select(ud => ud.User).OrderBy(u => u.Name))
            {
                this.Users.Add(new User
                {
                    ID = user.ID,
                    Name = user.Name
                });
            }
        }

        /// <summary>
        /// Starts with empty collections and IsAvailable true. PeriodTypes, Statements and the
        /// finance-only members stay null until set.
        /// </summary>
        public UserDatabaseMetadata()
        {
            this.CountMeasures = new List<Dorlavex.Database.Metadata.Measure>();
            this.Dimensions = new List<Dorlavex.Database.Metadata.Dimension>();
            this.Measures = new List<Dorlavex.Database.Metadata.Measure>();
            this.Periods = new Dictionary<string, Period>();
            this.Properties = new Dictionary<string, List<Dorlavex.Database.Metadata.Property>>();
            this.Streams = new List<Dorlavex.Database.Metadata.Stream>();
            this.Users = new List<User>();

            this.IsAvailable = true;
        }

        public IReadOnlyDictionary<string, List<CustomDimension>> AdditionalDimensionsForCustomStatement { get; set; }
        public IEnumerable<BudgetMapping> BudgetMappings { get; set; }
        public List<Dorlavex.Database.Metadata.Measure> CountMeasures { get; set; }
        public string DefaultPeriod { get; set; }

        public virtual List<Dorlavex.Database.Metadata.Dimension> Dimensions { get; set; }

        public int ID { get; set; }
        public int? VersionID { get; set; }
        public bool IsAvailable { get; set; }
        public bool IsFinance { get; set; }

        public bool IsSearch { get; set; }
        public bool IsSingle { get; set; }
        public bool IsSuspended { get; set; }

        public DateTime? LastBuilt { get; set; }

        public DateTimeOffset? LastAccessed { get; set; }

        public DateTimeOffset? LastVerified { get; set; }

        public int MaxYear { get; set; }

        public List<Dorlavex.Database.Metadata.Measure> Measures { get; set; }
        public int MinYear { get; set; }
        public string Name { get; set; }
        public Dictionary<string, Period> Periods { get; set; }
        public List<PeriodType> PeriodTypes { get; set; }

        public Dictionary<string, List<Dorlavex.Database.Metadata.Property>> Properties { get; set; }

        public string RetainedEarningsCode { get; set; }

        public IEnumerable<StatementLayout> StatementLayouts { get; set; }

        public virtual List<StatementWithDetails> Statements { get; set; }

        public string Status { get; set; }
        public virtual List<Dorlavex.Database.Metadata.Stream> Streams { get; set; }


        /// <summary>
        /// Serialized as "TransactionProperties". It reads the empty-string key that
        /// SetDimensionsAndProperties fills with transaction properties, and it is null when that
        /// key is missing, as in UnavailableDatabase.
        /// </summary>
        [JsonProperty("TransactionProperties")]
        public List<string> TransactionPropertyNames => Properties.ContainsKey("")
            ? Properties[""].Select(p => p.Name).ToList()
            : null;

        public List<User> Users { get; set; }
        /// <summary>
        /// Private, so Json.NET leaves it out by default. It is used only to query streams and
        /// statements for this user.
        /// </summary>
        private int UserID { get; set; }
        /// <summary>
        /// Computes every moment before checking whether the period type is available, so a failure
        /// in those calls propagates even for skipped types. Single throws unless exactly one
        /// period type matches TypeID, and SetPeriods catches that.
        /// </summary>
        public static Period GetPeriod(DatabaseMetadata databaseMetadata, DefinedPeriod period, DateTime offsetFromDate)
        {
            PeriodSpan current = null;
            PeriodSpan variance = null;
            PeriodSpan budget = null;

            Moment budgetStart = null;
            Moment budgetEnd = null;

            var periodType = databaseMetadata.PeriodTypes.Single(t => t.ID == period.TypeID);

            var currentStart = period.GetCurrentStartAsMetadataMoment(databaseMetadata, offsetFromDate);
            var currentEnd = period.GetCurrentEndAsMetadataMoment(databaseMetadata, offsetFromDate);

            var previousStart = period.GetPreviousStartAsMetadataMoment(databaseMetadata, offsetFromDate);
            var previousEnd = period.GetPreviousEndAsMetadataMoment(databaseMetadata, offsetFromDate);

            // A budget span is built only when both budget endpoints are set.
            var hasBudgetAssociation = (period.BudgetStartActual != null)
                                    && (period.BudgetEndActual != null);

            if (hasBudgetAssociation)
            {
                budgetStart = period.GetBudgetStartAsMetadataMoment(databaseMetadata, offsetFromDate);
                budgetEnd = period.GetBudgetEndAsMetadataMoment(databaseMetadata, offsetFromDate);
            }

            // If the type is unavailable, the returned Period keeps its ID, Name and UserID but
            // all three spans are null.
            if (period.IsTypeAvailable(databaseMetadata))
            {
                // The Year, Month and Day cases differ only in their Type label. Any other TypeID
                // becomes "Custom", with the period type's name in CustomPeriodType.
                switch (period.TypeID)
                {
                    case (int)DefinedPeriodType.Year:
                        current = new PeriodSpan { Type = "Year", IsReversed = period.IsReversed };
                        current.SetFromMetadataMoments(currentStart, currentEnd);

                        variance = new PeriodSpan { Type = "Year", IsReversed = period.IsReversed };
                        variance.SetFromMetadataMoments(previousStart, previousEnd);

                        if (hasBudgetAssociation)
                        {
                            budget = new PeriodSpan { Type = "Year", IsReversed = period.IsReversed };
                            budget.SetFromMetadataMoments(budgetStart, budgetEnd);
                        }

                        break;

                    case (int)DefinedPeriodType.Month:
                        current = new PeriodSpan { Type = "Month", IsReversed = period.IsReversed };
                        current.SetFromMetadataMoments(currentStart, currentEnd);

                        variance = new PeriodSpan { Type = "Month", IsReversed = period.IsReversed };
                        variance.SetFromMetadataMoments(previousStart, previousEnd);

                        if (hasBudgetAssociation)
                        {
                            budget = new PeriodSpan { Type = "Month", IsReversed = period.IsReversed };
                            budget.SetFromMetadataMoments(budgetStart, budgetEnd);
                        }

                        break;

                    case (int)DefinedPeriodType.Day:
                        current = new PeriodSpan { Type = "Day", IsReversed = period.IsReversed };
                        current.SetFromMetadataMoments(currentStart, currentEnd);

                        variance = new PeriodSpan { Type = "Day", IsReversed = period.IsReversed };
                        variance.SetFromMetadataMoments(previousStart, previousEnd);

                        if (hasBudgetAssociation)
                        {
                            budget = new PeriodSpan { Type = "Day", IsReversed = period.IsReversed };
                            budget.SetFromMetadataMoments(budgetStart, budgetEnd);
                        }

                        break;

                    default:
                        current = new PeriodSpan { Type = "Custom", CustomPeriodType = periodType.Name, IsReversed = period.IsReversed };
                        current.SetFromMetadataMoments(currentStart, currentEnd);

                        variance = new PeriodSpan { Type = "Custom", CustomPeriodType = periodType.Name, IsReversed = period.IsReversed };
                        variance.SetFromMetadataMoments(previousStart, previousEnd);

                        if (hasBudgetAssociation)
                        {
                            budget = new PeriodSpan { Type = "Custom", CustomPeriodType = periodType.Name, IsReversed = period.IsReversed };
                            budget.SetFromMetadataMoments(budgetStart, budgetEnd);
                        }

                        break;
                }
            }

            return new Period
            {
                ID = period.ID,
                Name = period.Name,
                UserID = period.UserID,
                Current = current,
                Variance = variance,
                Budget = budget
            };
        }

        /// <summary>
        /// Only ID and IsAvailable are set. Collections are empty, so TransactionPropertyNames is
        /// null and the fallback helpers that call First will throw.
        /// </summary>
        public static UserDatabaseMetadata UnavailableDatabase(int id)
        {
            return new UserDatabaseMetadata
            {
                ID = id,
                IsAvailable = false
            };
        }

        /// <summary>
        /// Falls back to the first entry in Dimensions when the name is null or not among the
        /// unsuppressed dimensions. First throws if Dimensions is empty.
        /// </summary>
        public (string DimensionName, IList<Dorlavex.Database.Metadata.Property> Properties) AttemptGetDimensionWithTwoAvailablePropertiesOrFirstAvailable(string dimensionName = null)
        {
            var actualDimensionName = this.IsDimensionAvailable(dimensionName) ? dimensionName : this.Dimensions.First().Name;

            var properties = AttemptGetFirstTwoAvailablePropertiesForDimension(actualDimensionName);

            return (actualDimensionName, properties);
        }

        /// <summary>
        /// Returns at most two non-hidden properties, in stored order. For example, properties [A
        /// hidden, B, C, D] give [B, C]. An unknown dimension name gives an empty list.
        /// </summary>
        public IList<Dorlavex.Database.Metadata.Property> AttemptGetFirstTwoAvailablePropertiesForDimension(string dimensionName)
        {
            if (!Properties.TryGetValue(dimensionName, out var dims))
            {
                return new List<Dorlavex.Database.Metadata.Property>();
            }

            return dims.Where(prop => !prop.IsHidden).Take(2).ToList();
        }

        /// <summary>
        /// Returns the requested measures that exist, in the order of Measures, or else the first
        /// measure. For example, a request for "Sales" and "Foo" against [Cost, Sales] gives
        /// [Sales]. Duplicate requests collapse in the set, and an empty Measures list makes First
        /// throw.
        /// </summary>
        public IList<Dorlavex.Database.Metadata.Measure> AttemptGetMeasuresOrThoseAvailable(params string[] measures)
        {
            var requestedMeasures = new HashSet<string>(measures);

            var thoseAvailable = requestedMeasures.Intersect(Measures.Select(measure => measure.Name));

            return thoseAvailable.Any()
                ? Measures.Where(measure => thoseAvailable.Contains(measure.Name)).ToList()
                : new List<Dorlavex.Database.Metadata.Measure> { Measures.First() };
        }

        /// <summary>
        /// Checks only Dimensions, which excludes suppressed ones, although Properties holds
        /// entries for those too.
        /// </summary>
        public bool IsDimensionAvailable(string dimensionName)
        {
            return Dimensions.Any(d => d.Name == dimensionName);
        }

        public string ToJson(JsonSerializerSettings serializerSettings)
        {
            return JsonConvert.SerializeObject(this, serializerSettings);
        }

        private void SetCustomDimensions(DatabaseMetadata databaseMetadata, IStatementsService statementsService)
        {
            // Null when the metadata carries no custom-statement data. Otherwise it maps each
            // statement name to its dimensions, flagged by whether a custom sort order exists for
            // them.
            this.AdditionalDimensionsForCustomStatement = databaseMetadata.AdditionalDimensionsDataForCustomStatement?
                .Select(kv =>
                {
                    // Matches statements by name. A missing statement queries with ID 0, and
                    // SingleOrDefault throws if two statements share the name.
                    var currentStatement = Statements.SingleOrDefault(s => s.Name == kv.Key);

                    var csoForCurrentStatement = statementsService.GetCustomSortOrderByStatementID.Handle(
                        new GetCustomSortOrderByStatementIDQuery
                        { StatementID = currentStatement?.ID ?? 0 });

                    // A dimension is flagged when any custom sort order entry for this statement
                    // names it.
                    var customDimensions = kv.Value.Select(nameAndGlobalId => new CustomDimension
                    {
                        DimensionName = nameAndGlobalId.Name,
                        HasCustomSortOrder = csoForCurrentStatement.Any(cso => cso.DimensionName == nameAndGlobalId.Name)
                    }).ToList();

                    return new KeyValuePair<string, List<CustomDimension>>(kv.Key, customDimensions);
                })
                .ToDictionary(
                    kv => kv.Key,
                    kv => kv.Value);
        }

        private void SetDimensionsAndProperties(DatabaseMetadata databaseMetadata, RestrictionXml splitXml)
        {
            List<Dorlavex.Database.Metadata.Dimension> dims = null;

            // An absent or empty dimension restriction keeps all dimensions. Otherwise only
            // dimensions named in the split XML stay, in metadata order.
            if (splitXml == null || splitXml.Dimensions.Count == 0)
            {
                dims = databaseMetadata.Dimensions;
            }
            else
            {
                dims = new List<Dorlavex.Database.Metadata.Dimension>();

                foreach (var dimension in databaseMetadata.Dimensions)
                {
                    if (splitXml.Dimensions.Any(sd => sd.Name == dimension.Name))
                    {
                        dims.Add(dimension);
                    }
                }
            }

            // Suppressed dimensions are hidden from Dimensions, but the loop below still records
            // their properties.
            this.Dimensions = dims.Where(d => !d.IsSuppressed).ToList();

            foreach (var dimension in dims)
            {
                // Dictionary.Add throws on a duplicate dimension name, and a dimension named ""
                // would collide with the transaction-property key added next.
                this.Properties.Add(dimension.Name, dimension.Properties);
            }

            this.Properties.Add("", databaseMetadata.TransactionProperties);
        }

        private void SetMeasures(DatabaseMetadata databaseMetadata, RestrictionXml splitXml)
        {
            // Same rule as dimensions. The restricted branch adds to the list created by the
            // parameterless constructor, in metadata order.
            if (splitXml == null || splitXml.Measures.Count == 0)
            {
                this.Measures = databaseMetadata.Measures;
            }
            else
            {
                foreach (var measure in databaseMetadata.Measures)
                {
                    if (splitXml.Measures.Any(sm => sm.Name == measure.Name))
                    {
                        this.Measures.Add(measure);
                    }
                }
            }

            // Count measures go through ApplyUserRestrictions whenever split XML exists, even if
            // it lists no measures.
            this.CountMeasures = splitXml != null
                ? Dorlavex.Master.Loaders.DatabaseMetadata.CountMeasures.ApplyUserRestrictions(databaseMetadata.CountMeasures, splitXml)
                : databaseMetadata.CountMeasures;
        }

        /// <summary>
        /// Periods are keyed by their ID as a string. Periods of unavailable types are skipped. Any
        /// exception, including a duplicate key from Add, drops only that period and the loop
        /// continues.
        /// </summary>
        private void SetPeriods(UserDatabase userDatabase, DatabaseMetadata databaseMetadata, DateTime offsetFromDate)
        {
            foreach (var period in userDatabase.Database.DefinedPeriods)
            {
                if (period.IsTypeAvailable(databaseMetadata))
                {
                    try
                    {
                        this.Periods.Add(period.ID.ToString(), GetPeriod(databaseMetadata, period, offsetFromDate));
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
        }

        private void SetPeriodTypes(DatabaseMetadata databaseMetadata)
        {
            this.PeriodTypes = databaseMetadata.PeriodTypes;
        }

        /// <summary>
        /// Relies on ID and UserID, which the constructor sets earlier.
        /// </summary>
        private void SetStatementAndDetails(IStatementsService statementsService)
        {
            this.Statements = statementsService.GetStatementsWithDetailsByDatabaseID.Handle(
                                   new GetStatementsWithDetailsByDatabaseIDQuery { DatabaseID = this.ID, UserID = this.UserID })
                                   .ToList();
        }

        private void SetBudgetMappings(IBudgetMappingsService budgetMappingsService)
        {
            // The handler's result is stored as returned, without materializing it into a list.
            this.BudgetMappings = budgetMappingsService.GetBudgetMappingsByDatabaseID.Handle(
                new GetBudgetMappingsByDatabaseIDQuery
                {
                    DatabaseID = ID
                });
        }

        private void SetStatementLayouts(IStatementLayoutsService statementLayoutsService)
        {
            this.StatementLayouts = statementLayoutsService.GetStatementLayoutsByDatabaseID.Handle(
                new GetStatementLayoutsByDatabaseIDQuery
                {
                    DatabaseID = ID
                });
        }

        /// <summary>
        /// The split XML is passed to the provider even when null. Search databases keep suppressed
        /// streams, and all other databases drop them.
        /// </summary>
        private void SetStreams(DatabaseMetadata databaseMetadata, RestrictionXml splitXml)
        {
            var restrictionsProvider = new SingleValueRestrictionXmlProvider(splitXml);
            var restrictedDatabase = new RestrictedDatabase(this.ID, databaseMetadata.Streams, restrictionsProvider);

            var streams = restrictedDatabase.GetStreamsForUser(this.UserID);

            this.Streams = IsSearch
                ? streams
                : streams.Where(s => !s.IsSuppressed).ToList();
        }
    }
}
