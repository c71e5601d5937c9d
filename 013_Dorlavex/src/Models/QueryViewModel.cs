/*
 * Builds the view model behind a query page for one user's database. The constructor reads
 * database-level and user-level metadata from the cache, the cube build start time over a master
 * SQL connection, and licences and feature flags from the current app context, then copies the
 * derived values into public properties. The constructor works in a fixed order because later
 * steps read properties set by earlier ones: Profile needs Licences, and the mode list needs
 * Profile, IsSinglePeriodDatabase and CanViewSingleStream. The display getters (FormatDisplay,
 * MeasuresDisplay, PropertiesDisplay, ModeMenuInitialValue) are computed on each read from the
 * private QueryXml and the selected mode, using MultiDisplay to shorten lists.
 */
using Newtonsoft.Json;
using Dorlavex.App.Settings;
using Dorlavex.Cache;
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Licencing;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.QueryModels;
using Dorlavex.ViewModels;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Models
{
    /// <summary>
    /// Holds the state for one query view: flags and lists for rendering, plus JSON strings
    /// (DatabaseMetadata, QueryJson) for client-side use.
    /// </summary>
    public class QueryViewModel
    {
        /// <summary>
        /// Each instance gets its own factory, which the constructor uses once to build the cube
        /// proxy for the build start time.
        /// </summary>
        private readonly Dorlavex.Master.Contexts.Database.Cube.IFailSafeCubeProxyFactory _failSafeCubeProxyFactory = new Dorlavex.Master.Contexts.Database.Cube.FailSafeCubeProxyFactory();
        /// <summary>
        /// title, initialQueryIsAlert, fsAppFavourite, genie and errorLogger are optional; an empty
        /// title makes the Title depend on querySource, which must then be "Dashboard", "Database"
        /// or "Favourite".
        /// </summary>
        public QueryViewModel(DorlavexMaster master, Cache.Cache cache, UserDatabase userDatabase, QueryXml queryXml, string querySource, ICalendarContext calendarContext, IDatabaseAuthoriser databaseAuthoriser, NextGenModesSetting nextGenModesSetting, IGlobalIdentifierLookup globalIdentifierLookup, string title = "", bool initialQueryIsAlert = false, FSAppFavouriteModel fsAppFavourite = null, GenieViewModel genie = null, IApplicationErrorLogger errorLogger = null)
        {
            {
                // Database-level metadata supplies LastBuilt, LastBuiltOffset and the finance,
                // search and single-period flags; the user-level metadata on the next line
                // supplies dimensions, streams, periods and the serialized DatabaseMetadata JSON.
                var databaseMetadata = cache.DatabaseMetadataCache.GetOrGenerateValue(userDatabase.Database.Name);
                var userDatabaseMetadata = cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);
                // Serialized with settings taken from the global identifier lookup, unlike
                // QueryJson further down, which uses default Json.NET settings.
                DatabaseMetadata = userDatabaseMetadata.ToJson(globalIdentifierLookup.AsSerializerSettings());
                QueryXml = queryXml;

                var user = userDatabase.User;
                CanDebug = user.CanDebug;
                // True when exactly one stream is available, either in the user metadata or in the
                // split XML; if SplitXml is null, the null-conditional comparison yields false
                // rather than throwing. This value later hides the stream-based modes.
                CanViewSingleStream = userDatabaseMetadata.Streams.Count == 1 || userDatabase.SplitXml?.Streams.Count == 1;
                DatabaseID = userDatabase.DatabaseID;
                DatabaseDisplayName = userDatabase.Database.DisplayName;
                // Only checks whether any master version refers to this database ID; DatabaseID
                // must already be assigned on the line above.
                DatabaseIsDesigned = master.Versions.Any(v => v.DatabaseID == DatabaseID);

                // The wrapped connection is disposed at the end of the using block, so the proxy's
                // BuildStartTime is read inside it.
                using (var sqlconnection = new Shared.Sql.Connection.WrappedSqlConnection(Master.DorlavexMaster.SqlConnection()))
                {
                    var proxy = _failSafeCubeProxyFactory.CreateFromMasterSqlConnection(
                        userDatabase.Database.Name,
                        sqlconnection,
                        errorLogger);
                    // Status and suspension come from the database record, build timing from the
                    // proxy and cached metadata.
                    DatabaseStatusProps = new DatabaseStatusProperties
                    {
                        Status = userDatabase.Database.Status,
                        IsSuspended = userDatabase.Database.IsSuspended,
                        DatabaseBuildStartTime = proxy.BuildStartTime,
                        LastBuilt = databaseMetadata.LastBuilt.Value,
                        LastVerified = userDatabase.Database.LastVerified ?? databaseMetadata.LastBuiltOffset
                    };
                }

                // One Dimension entry per user-visible dimension, in metadata order; IsActive
                // marks the one the query's view is currently on.
                Dimensions = new List<Dimension>();
                foreach (var dimension in userDatabaseMetadata.Dimensions)
                {
                    var dimensionModel = new Dimension
                    {
                        ParentID = dimension.ParentID,
                        Name = dimension.Name,
                        IsActive = queryXml.View.Dimension == dimension.Name
                    };
                    // SingleOrDefault throws if the query holds more than one Entity-type
                    // selection for the same dimension; none gives null, so the count on the next
                    // line falls back to 0.
                    var dimensionCriteria = queryXml.Selections.SingleOrDefault(s => s.Dimension == dimension.Name && s.Type.ToString() == "Entity");
                    dimensionModel.EntitySelections = dimensionCriteria?.Entities.Count ?? 0;
                    if (queryXml.Matrix != null && queryXml.Matrix.Dimension == dimension.Name)
                    {
                        // Matrix criteria count only for the dimension the matrix is built on;
                        // other dimensions keep MatrixSelections at 0.
                        dimensionModel.MatrixSelections = queryXml.Matrix.CriteriaList.Count;
                    }
                    // Any selection on this dimension that is not of type Entity counts as a
                    // search selection, shown later as " *" in FluffAfter.
                    dimensionModel.SearchSelection = queryXml.Selections.Any(s => s.Dimension == dimension.Name && s.Type.ToString() != "Entity");
                    Dimensions.Add(dimensionModel);
                }

                Format = queryXml.View.Format;

                // Groups the user's exports that target this database by group name, so the menu
                // can show them in sections.
                IntegrationGroups = new Dictionary<string, List<CustomAction>>();
                foreach (var integration in user.Exports.Where(i => i.ExportDatabases.Any(ed => ed.DatabaseID == userDatabase.DatabaseID)))
                {
                    // A null group name is stored under the empty-string key, so ungrouped exports
                    // share one list.
                    var group = integration.GroupName ?? "";
                    // The list for a group is created on its first export; later exports with the
                    // same name append to it.
                    if (!IntegrationGroups.ContainsKey(group))
                    {
                        IntegrationGroups[group] = new List<CustomAction>();
                    }
                    IntegrationGroups[group].Add(new CustomAction
                    {
                        ID = integration.ID,
                        Name = integration.Name
                    });
                }

                IsFinanceDatabase = databaseMetadata.IsFinance;
                IsSearchDatabase = databaseMetadata.IsSearch;
                // Any lock entry at all marks the selections as locked.
                IsSelectionLocked = queryXml.LockSelections.Count > 0;
                IsSinglePeriodDatabase = databaseMetadata.IsSingle;
                IsSMTPAvailable = master.IsSMTPAvailable;
                Kind = queryXml.View.Kind;

                // Licences and feature flags come from the context built for the current HTTP
                // request, not from the master passed in.
                var masterContext = AppContext.GetOrCreateFromCurrentHttpContext();
                Licences = masterContext.Master.LicenceSettings.GetLicences();
                IsWalkthroughsEnabled = masterContext.Master.FeatureFlagRepository.Feature_FSWalkthroughs;
                IsDatabaseEditingEnabled = masterContext.Master.FeatureFlagRepository.Feature_EnableDatabaseEditing;

                Periods = new List<DefinedPeriod>();
                // Keeps a defined period only when its ID is non-zero, the user metadata has a
                // period keyed by that ID as a string, and it is either shared (no UserID) or
                // owned by the master's current user.
                foreach (var p in userDatabase.Database.DefinedPeriods.Where(p => p.ID != 0 && userDatabaseMetadata.Periods.ContainsKey(p.ID.ToString()) && (!p.UserID.HasValue || p.UserID == master.User.ID)))
                {
                    Periods.Add(p);
                }

                // Depends on Licences set above; must run before InitialiseModes, which reads
                // Profile.
                Profile = user.GetProfileOrDefault(Licences.Modules.FinancialStatements, Licences.Modules.BudgetingAndForecasting);

                // The full query is serialized with default Json.NET settings for client use.
                QueryJson = JsonConvert.SerializeObject(queryXml);
                QuerySource = querySource;

                SelectedFilterKey = queryXml.View.Filter;

                // Period precedence: the default-period flag first, then a defined period ID, then
                // a defined period name, and otherwise the custom label.
                if (queryXml.View.UseDefaultPeriod)
                {
                    SelectedPeriod = userDatabase.DefaultPeriod.Name;
                }
                else if (queryXml.View.DefinedPeriodID != 0)
                {
                    // The ID is looked up in the master's defined periods, not the filtered
                    // Periods list; an ID not found there falls back to the database's default
                    // period name.
                    var definedPeriod = master.DefinedPeriods.SingleOrDefault(p => p.ID == queryXml.View.DefinedPeriodID);
                    SelectedPeriod = definedPeriod == null ? userDatabase.DefaultPeriod.Name : definedPeriod.Name;
                }
                else if (!string.IsNullOrWhiteSpace(queryXml.View.DefinedPeriod))
                {
                    SelectedPeriod = queryXml.View.DefinedPeriod;
                }
                else
                {
                    SelectedPeriod = Language.Custom;
                }

                SelectedStream = queryXml.View.Stream;
                // Only the first variance stream is shown; with none the value is an empty string.
                SelectedVarianceStream = queryXml.View.VarianceStreams.FirstOrDefault()?.Name ?? string.Empty;

                // An explicit title wins; otherwise it comes from the query source, e.g.
                // "Favourite" with a Fave named "Sales" gives "Sales", and without a Fave the
                // database display name.
                if (string.IsNullOrWhiteSpace(title))
                {
                    switch (querySource)
                    {
                        case "Dashboard": Title = "Widget"; break;
                        case "Database": Title = userDatabase.Database.DisplayName; break;
                        case "Favourite": Title = queryXml.Fave == null ? userDatabase.Database.DisplayName : queryXml.Fave.Name; break;
                        // Any other source with no title stops construction with an exception.
                        default: throw new Exception("Unexpected Case");
                    }
                }
                else
                {
                    Title = title;
                }

                // A favourite shows its own name as the title, so the database name moves to the
                // secondary title.
                if (querySource == "Favourite" && queryXml.Fave != null)
                {
                    SecondaryTitle = userDatabase.Database.DisplayName;
                }

                UserDatabase = userDatabase;
                Streams = userDatabaseMetadata.Streams.Select(s => s.Name).ToList();

                // Must come after Profile, IsSinglePeriodDatabase and CanViewSingleStream are set,
                // since the mode visibility flags read all three.
                Modes = InitialiseModes();
                // No mode with the query's key leaves SelectedMode null, which IsCustomMode
                // reports as a custom query; keys in InitialiseModes are distinct, so
                // SingleOrDefault finds at most one.
                SelectedMode = Modes.SingleOrDefault(m => m.Key == queryXml.View.Mode);

            }

            // Filters and other metadata used by SelectedFilterDisplay come from this object.
            QueryViewMetadata = new QueryViewMetadata(master, cache, userDatabase, calendarContext, nextGenModesSetting);

            if (querySource == "Favourite")
            {
                // Fave?.ID > 0 is false when Fave is null, because a lifted comparison with null
                // is false; only saved favourites with a positive ID go on to the lookup.
                if (queryXml.Fave?.ID > 0)
                {
                    var favourite = master.Favourites.Find(queryXml.Fave.ID);

                    // LastOpened keeps its default DateTime value when the user has no recent-log
                    // entry for this favourite.
                    var logRecent = favourite.GetLogRecentEntry(master.User);

                    if (logRecent != null)
                    {
                        LastOpened = logRecent.LastOpened;
                    }

                    // Favourites that belong to a solution cannot be saved over from this view.
                    ActionMenuOverrides.DisableSaveFavourite = favourite.Solution != null;

                    // A non-blank external ID marks the favourite as shared externally and records
                    // its owner.
                    if (!string.IsNullOrWhiteSpace(favourite.ExternalID))
                    {
                        IsExternallyShared = true;
                        OwnerID = favourite.OwnerID;
                    }

                    // The app favourite model is only kept for saved favourites; for other sources
                    // the property stays null.
                    FSAppFavourite = fsAppFavourite;
                }
            }

            // Set for every query source, after the favourite block, from the authoriser's design
            // permission on this database.
            ActionMenuOverrides.EnableGoToDesign = databaseAuthoriser.CanDesignByID(DatabaseID);

            InitialQueryIsAlert = initialQueryIsAlert;

            Genie = genie;
        }

        public FSAppFavouriteModel FSAppFavourite { get; set; }

        public GenieViewModel Genie { get; set; }

        public ActionOverrides ActionMenuOverrides { get; set; } = new ActionOverrides();
        public bool CanDebug { get; set; }
        public bool CanViewSingleStream { get; set; }
        public string DatabaseDisplayName { get; set; }
        public int DatabaseID { get; set; }
        public bool DatabaseIsDesigned { get; set; }
        public string DatabaseMetadata { get; set; }
        public DatabaseStatusProperties DatabaseStatusProps { get; set; }
        public List<Dimension> Dimensions { get; set; }
        public string Format { get; set; }
        /// <summary>
        /// Localised label for the view's format; unknown formats give an empty string.
        /// </summary>
        public string FormatDisplay
        {
            get
            {
                switch (Format)
                {
                    case "Actual":
                        return Language.Actual;

                    case "Share":
                        return Language.Share;

                    case "DailyAverage":
                        var result = Language.DailyAverage;

                        // A named calendar is appended in brackets, so calendar X gives the daily
                        // average label followed by " (X)".
                        if (!string.IsNullOrWhiteSpace(QueryXml.View.Calendar))
                        {
                            result += string.Format(" ({0})", QueryXml.View.Calendar);
                        }

                        return result;

                    default:
                        return "";
                }
            }
        }
        /// <summary>
        /// True only when at least one group holds at least one action; an empty dictionary
        /// short-circuits to false.
        /// </summary>
        public bool HasIntegrations
        {
            get
            {
                if (IntegrationGroups.Count != 0)
                {
                    return IntegrationGroups.SelectMany(ig => ig.Value).Any();
                }

                return false;
            }
        }
        public bool InitialQueryIsAlert { get; set; }
        public Dictionary<string, List<CustomAction>> IntegrationGroups { get; set; }
        /// <summary>
        /// The mode-type flags below all read SelectedMode and fall back to false when it is null
        /// (custom mode).
        /// </summary>
        public bool IsCompanyMode { get { return SelectedMode?.CompanyMode ?? false; } }
        public bool IsCustomMode { get { return SelectedMode == null; } }
        public bool IsExternallyShared { get; set; }
        public bool IsFinanceDatabase { get; set; }
        public bool IsFinanceMode { get { return SelectedMode?.FinanceMode ?? false; } }
        public bool IsMarketAvailable { get; set; }
        public bool IsMarketMode { get { return SelectedMode?.MarketMode ?? false; } }
        public bool IsMatrixMode { get { return SelectedMode?.MatrixMode ?? false; } }
        public bool IsSearchDatabase { get; set; }
        public bool IsSelectionLocked { get; set; }
        public bool IsSinglePeriodDatabase { get; set; }
        public bool IsSMTPAvailable { get; set; }
        /// <summary>
        /// Compares the lower-cased key, so "Transaction" matches; a null SelectedMode gives null,
        /// which is not equal to the string, so the result is false.
        /// </summary>
        public bool IsTransactionMode { get { return SelectedMode?.Key.ToLower() == "transaction"; } }
        public bool IsWalkthroughsEnabled { get; set; }
        public string Kind { get; set; }
        public DateTime LastOpened { get; set; }
        public ILicences Licences { get; set; }
        public string MeasuresDisplay
        {
            get
            {
                // Measure names shortened by MultiDisplay, e.g. three measures show as the first
                // name followed by " (+2)".
                return MultiDisplay(QueryXml.View.Measures.Select(m => m.Name).ToList());
            }
        }
        /// <summary>
        /// Finance modes show the financial statement's name (null when the view has none), custom
        /// queries the custom label, and other modes their display name.
        /// </summary>
        public string ModeMenuInitialValue
        {
            get
            {
                if (IsFinanceMode)
                {
                    return QueryXml.View.FinancialStatement?.StatementName;
                }
                else if (IsCustomMode)
                {
                    return Language.Custom;
                }
                else
                {
                    return SelectedMode.DisplayName;
                }
            }
        }
        public List<Mode> Modes { get; set; }
        public int NumSelectedMeasures { get; set; }
        public int NumSelectedProperties { get; set; }
        public int? OwnerID { get; set; }
        public List<DefinedPeriod> Periods { get; set; }
        public Profile Profile { get; set; }
        public string PropertiesDisplay
        {
            get
            {
                List<string> properties = new List<string>();
                // Transaction mode lists transaction properties plus the properties of every
                // property list; other modes show only lists for the active dimension.
                if (IsTransactionMode)
                {
                    foreach (var p in QueryXml.View.TransactionProperties)
                    {
                        properties.Add(p.Name);
                    }
                    foreach (var p in QueryXml.View.PropertyLists.SelectMany(pl => pl.Properties))
                    {
                        properties.Add(p.Name);
                    }
                }
                else
                {
                    foreach (var p in QueryXml.View.PropertyLists.Where(pl => pl.Dimension == QueryXml.View.Dimension).SelectMany(pl => pl.Properties))
                    {
                        properties.Add(p.Name);
                    }
                }
                return MultiDisplay(properties);
            }
        }
        public string QueryJson { get; set; }
        public string QuerySource { get; set; }
        public QueryViewMetadata QueryViewMetadata { get; set; }
        public string SelectedFilterDisplay
        {
            get
            {
                // Looks up the selected filter key among the metadata's filters; no match gives an
                // empty string, and duplicate keys would make SingleOrDefault throw.
                var filter = QueryViewMetadata.Filters.SingleOrDefault(f => f.Key == SelectedFilterKey);
                if (filter == null)
                {
                    return "";
                }

                return filter.DisplayName;
            }
        }
        public string SelectedFilterKey { get; set; }
        public Mode SelectedMode { get; set; }
        public string SelectedPeriod { get; set; }
        public string SelectedStream { get; set; }
        public string SelectedVarianceStream { get; set; }
        public List<string> Streams { get; set; }
        public string Title { get; set; }
        public string SecondaryTitle { get; set; }
        public UserDatabase UserDatabase { get; set; }
        public bool IsDatabaseEditingEnabled { get; set; }
        /// <summary>
        /// Read-only and set only by the constructor; the display getters read it after
        /// construction.
        /// </summary>
        private QueryXml QueryXml { get; }

        /// <summary>
        /// Flags for the action menu, serialized together by ToJson; the constructor sets
        /// EnableGoToDesign and, for saved favourites, DisableSaveFavourite.
        /// </summary>
        public class ActionOverrides
        {
            public bool EnableGoToDesign = false;
            public bool DisableSaveFavourite = false;
            public bool DisableManageStatements = false;

            public string ToJson(Formatting formatting = Formatting.None) => JsonConvert.SerializeObject(this, formatting);
        }

        public class CustomAction
        {
            public int ID { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Status values grouped so they can be passed on as one JSON object.
        /// </summary>
        public class DatabaseStatusProperties
        {
            public string DatabaseBuildStartTime { get; set; }
            public DateTime? LastBuilt { get; set; }
            public DateTimeOffset? LastVerified { get; set; }
            public string Status { get; set; }
            public bool IsSuspended { get; set; }

            public string ToJson(Formatting formatting = Formatting.None) => JsonConvert.SerializeObject(this, formatting);
        }

        /// <summary>
        /// Per-dimension selection summary; the three selection fields drive both FluffAfter and
        /// HasSelection.
        /// </summary>
        public class Dimension
        {
            public int EntitySelections { get; set; }
            /// <summary>
            /// Suffix text for the dimension's label, built in a fixed order: search marker, entity
            /// count, matrix count. For example SearchSelection true, 3 entities and 2 matrix
            /// criteria give " * (3) (^2)"; no selections give "".
            /// </summary>
            public string FluffAfter
            {
                get
                {
                    string fluff = "";
                    if (SearchSelection)
                    {
                        fluff += " *";
                    }
                    if (EntitySelections > 0)
                    {
                        fluff += String.Format(" ({0})", EntitySelections);
                    }
                    if (MatrixSelections > 0)
                    {
                        fluff += String.Format(" (^{0})", MatrixSelections);
                    }
                    return fluff;
                }
            }
            /// <summary>
            /// Matches FluffAfter: true exactly when that suffix would be non-empty.
            /// </summary>
            public bool HasSelection
            {
                get
                {
                    return SearchSelection || EntitySelections > 0 || MatrixSelections > 0;
                }
            }
            public bool IsActive { get; set; }
            public int MatrixSelections { get; set; }
            public string Name { get; set; }
            public int ParentID { get; set; }
            public bool SearchSelection { get; set; }
        }

        /// <summary>
        /// One query mode; Key is the identifier matched against the view's mode, while DisplayName
        /// is shared by some modes, e.g. "Period" and "CompanyPeriod".
        /// </summary>
        public class Mode
        {
            public bool CompanyMode { get; set; }
            public string DisplayName { get; set; }
            public bool FinanceMode { get; set; }
            public string HelpEntry { get; set; }
            public bool IsVisible { get; set; }
            public string Key { get; set; }
            public bool MarketMode { get; set; }
            public bool MatrixMode { get; set; }
            public bool StandardMode { get; set; }
        }

        /// <summary>
        /// Shortens a name list for display: none gives the localised "None", one or two names are
        /// shown in full, and more show the first plus the remainder count, e.g. ["A","B","C","D"]
        /// gives "A (+3)".
        /// </summary>
        private static string MultiDisplay(List<string> values)
        {
            switch (values.Count)
            {
                case 0:
                    return Language.None;
                case 1:
                    return values[0];
                case 2:
                    return values[0] + ", " + values[1];
                default:
                    return String.Format("{0} (+{1})", values[0], values.Count - 1);
            }
        }

        /// <summary>
        /// Builds the fixed list of all modes; only IsVisible varies, from the user's Profile
        /// combined with the database flags, so it must run after those are set in the constructor.
        /// </summary>
        private List<Mode> InitialiseModes()
        {
            var result = new List<Mode>
            {
                new Mode
                {
                    // Most period-based modes are hidden on single-period databases, and
                    // stream-based modes are hidden when CanViewSingleStream is true.
                    Key = "Search",
                    StandardMode = true,
                    HelpEntry = "Query_Mode_Search",
                    DisplayName = Language.Search,
                    IsVisible = Profile.Mode_Search
                },
                new Mode
                {
                    Key = "Period",
                    StandardMode = true,
                    HelpEntry = "Query_Mode_Period",
                    DisplayName = Language.Period,
                    IsVisible = Profile.Mode_Period && !IsSinglePeriodDatabase
                },
                new Mode
                {
                    Key = "Moving",
                    StandardMode = true,
                    HelpEntry = "Query_Mode_Moving",
                    DisplayName = Language.Moving,
                    IsVisible = Profile.Mode_Moving && !IsSinglePeriodDatabase
                },
                new Mode
                {
                    Key = "Variance",
                    StandardMode = true,
                    HelpEntry = "Query_Mode_Variance",
                    DisplayName = Language.Variance,
                    IsVisible = Profile.Mode_Variance && !IsSinglePeriodDatabase
                },
                new Mode
                {
                    Key = "PeriodVariance",
                    StandardMode = true,
                    HelpEntry = "Query_Mode_PeriodVariance",
                    DisplayName = Language.PeriodVariance,
                    IsVisible = Profile.Mode_PeriodVariance && !IsSinglePeriodDatabase
                },
                new Mode
                {
                    Key = "PeriodStream",
                    StandardMode = true,
                    HelpEntry = "Query_Mode_PeriodStream",
                    DisplayName = Language.PeriodStream,
                    IsVisible = Profile.Mode_PeriodStream && !IsSinglePeriodDatabase && !CanViewSingleStream
                },
                new Mode
                {
                    Key = "Stream",
                    StandardMode = true,
                    HelpEntry = "Query_Mode_Stream",
                    DisplayName = Language.Stream,
                    IsVisible = Profile.Mode_Stream && !CanViewSingleStream
                },
                new Mode
                {
                    Key = "Total",
                    StandardMode = true,
                    HelpEntry = "Query_Mode_Total",
                    DisplayName = Language.Total,
                    IsVisible = Profile.Mode_Total
                },
                new Mode
                {
                    Key = "Matrix",
                    MatrixMode = true,
                    HelpEntry = "Query_Mode_Matrix",
                    DisplayName = Language.Matrix,
                    IsVisible = Profile.Mode_Matrix
                },
                new Mode
                {
                    Key = "MatrixVariance",
                    MatrixMode = true,
                    HelpEntry = "Query_Mode_MatrixVariance",
                    DisplayName = Language.MatrixVariance,
                    IsVisible = Profile.Mode_MatrixVariance && !IsSinglePeriodDatabase
                },
                new Mode
                {
                    Key = "MatrixShare",
                    MatrixMode = true,
                    HelpEntry = "Query_Mode_MatrixShare",
                    DisplayName = Language.MatrixShare,
                    IsVisible = Profile.Mode_MatrixShare
                },
                new Mode
                {
                    Key = "CompanyPeriod",
                    CompanyMode = true,
                    HelpEntry = "Query_Mode_CompanyPeriod",
                    DisplayName = Language.Period,
                    IsVisible = Profile.Mode_CompanyPeriod && !IsSinglePeriodDatabase
                },
                new Mode
                {
                    Key = "CompanyMoving",
                    CompanyMode = true,
                    HelpEntry = "Query_Mode_CompanyMoving",
                    DisplayName = Language.Moving,
                    IsVisible = Profile.Mode_CompanyMoving && !IsSinglePeriodDatabase
                },
                new Mode
                {
                    Key = "CompanyStream",
                    CompanyMode = true,
                    HelpEntry = "Query_Mode_CompanyStream",
                    DisplayName = Language.Stream,
                    IsVisible = Profile.Mode_CompanyStream && !CanViewSingleStream
                },
                new Mode
                {
                    Key = "CompanyTotal",
                    CompanyMode = true,
                    HelpEntry = "Query_Mode_CompanyTotal",
                    DisplayName = Language.Total,
                    IsVisible = Profile.Mode_CompanyTotal
                },
                new Mode
                {
                    Key = "Transaction",
                    HelpEntry = "Query_Mode_Transaction",
                    DisplayName = Language.Transaction,
                    IsVisible = Profile.Mode_Transaction
                },
                new Mode
                {
                    Key = "Market",
                    MarketMode = true,
                    HelpEntry = "Query_Mode_Market",
                    DisplayName = Language.Market,
                    IsVisible = Profile.Mode_Market
                },
                new Mode
                {
                    Key = "MarketVariance",
                    MarketMode = true,
                    HelpEntry = "Query_Mode_MarketVariance",
                    DisplayName = Language.MarketVariance,
                    IsVisible = Profile.Mode_MarketVariance
                },
                new Mode
                {
                    Key = "FinancePAndL",
                    FinanceMode = true,
                    HelpEntry = "",
                    DisplayName = Language.PAndL,
                    IsVisible = true
                },
                new Mode
                {
                    Key = "FinanceBalanceSheet",
                    FinanceMode = true,
                    HelpEntry = "",
                    DisplayName = Language.BalanceSheet,
                    IsVisible = true
                },
                new Mode
                {
                    Key = "FinanceCashFlow",
                    FinanceMode = true,
                    HelpEntry = "",
                    DisplayName = Language.CashFlow,
                        IsVisible = true
                },
                new Mode
                {
                    Key = "FinanceTrialBalance",
                    FinanceMode = true,
                    HelpEntry = "",
                    DisplayName = Language.TrialBalance,
                    IsVisible = true
                }
            };
            // The four finance modes above are always visible and have no help entry; every mode
            // is returned, hidden ones included, so SelectedMode can still match a mode whose
            // IsVisible is false.
            return result;
        }
    }
}
