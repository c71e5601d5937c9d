/*
 * Holds the fixed strings, numbers and enums shared across Master, grouped into nested static
 * classes by the feature that uses them. Most entries are const, so their values are copied into
 * each compiled caller, and a change needs those callers rebuilt. Some groups alias others: the
 * ParameterTypes subsets reuse the outer ParameterTypes constants, and CustomActionJobStatuses
 * reuses the code execution job statuses, so one string appears under several names. Two members
 * are not constants: the cloneable settings list is one shared mutable list, and the measure
 * formats dictionary is rebuilt on every read.
 */
using System;
using System.Collections.Generic;
using Shared.Security;

namespace Dorlavex.Master.Constants;

/// <summary>
/// Contains all constants used in Master.
/// </summary>
/// <remarks>
/// NOTE: Constants that are used in the Settings service should be added to <c>SettingsProfileDefaultValueRepository</c>.
/// </remarks>
public static class MasterConstants
{
    /// <summary>
    /// A single enum member rather than a list, so exactly one scheme is marked current at a time.
    /// </summary>
    public const CredentialScheme CURRENT_CREDENTIAL_SCHEME = CredentialScheme.Sha512x18000x64;

    public const string DORLAVEX_USERNAME = "dorlavex";

    public const int SYNC_SCRIPT_SEQUENCE_START = 1;

    /// <summary>
    /// Five setting names, listed alphabetically.
    /// </summary>
    public static class CloneableUserSettings
    {
        /// <summary>
        /// A static field that is neither readonly nor const: every caller shares this one List
        /// instance, so an Add or Remove anywhere changes it for the whole process.
        /// </summary>
        public static List<string> Settings = new List<string>
        {
            "ChartRowLimit",
            "DefaultCountry",
            "DynamicLogoPath",
            "Language",
            "TranCount"
        };
    }

    /// <summary>
    /// Maps display labels to number format strings for measures. Two fixed entries sit beside six
    /// culture-dependent previews: "Default" maps to an empty format and "Custom" maps to itself.
    /// </summary>
    public static class MeasureFormats
    {
        /// <summary>
        /// A property rather than a field, so each read runs the getter and returns a new
        /// dictionary; a caller may change its copy without affecting anyone else.
        /// </summary>
        public static Dictionary<string, string> Formats
        {
            get
            {
                // Each key is the sample 1234.5678 formatted with the current culture, so the keys
                // read as previews of their format. Under an English culture, "#,##0.00" gives
                // "1,234.57", "0.00" gives "1234.57", "#,##0" gives "1,235" and "0" gives "1235";
                // a German culture gives "1.234,57" instead. The backslash escapes the percent
                // sign, so "0.00\%" prints "1234.57%" without scaling by 100. Keys must stay
                // distinct, because the initializer adds each pair and a repeated key throws
                // ArgumentException.
                var d = new Dictionary<string, string>
                {
                    {1234.5678.ToString("#,##0.00"), "#,##0.00"},
                    {1234.5678.ToString("0.00"), "0.00"},
                    {1234.5678.ToString("#,##0"), "#,##0"},
                    {1234.5678.ToString("0"), "0"},
                    {1234.5678.ToString("0.00\\%"), "0.00%"},
                    {1234.5678.ToString("0\\%"), "0%"},
                    {"Default", ""},
                    {"Custom", "Custom"},
                };
                return d;
            }
        }
    }

    /// <summary>
    /// Audit log actions are all upper case, and multi-word values use a space, as in "LOGGED OUT",
    /// rather than an underscore.
    /// </summary>
    public static class AuditLogActions
    {
        public const string Added = "ADDED";
        public const string Created = "CREATED";
        public const string Deleted = "DELETED";
        public const string Removed = "REMOVED";
        public const string Updated = "UPDATED";
        public const string LoggedOut = "LOGGED OUT";
    }

    /// <summary>
    /// Holds a single field name, in title case unlike the action and type strings.
    /// </summary>
    public static class AuditLogFields
    {
        public const string Restriction = "Restriction";
    }

    /// <summary>
    /// Upper case with spaces between words; the two subscription types add "SUBSCRIPTION" to their
    /// owning type's text.
    /// </summary>
    public static class AuditLogTypes
    {
        public const string CustomAction = "CUSTOM ACTION";
        public const string Dashboard = "DASHBOARD";
        public const string Database = "DATABASE";
        public const string Favourite = "FAVOURITE";
        public const string SyncSource = "SYNC SOURCE";
        public const string User = "USER";
        public const string UserDatabase = "USER DATABASE";
        public const string DashboardSubscription = "DASHBOARD SUBSCRIPTION";
        public const string FavouriteSubscription = "FAVOURITE SUBSCRIPTION";
    }

    /// <summary>
    /// Title case, so these differ from the matching audit log types such as "DASHBOARD"; an
    /// ordinal comparison between the two sets never matches.
    /// </summary>
    public static class BookmarkTypes
    {
        public const string Database = "Database";
        public const string Dashboard = "Dashboard";
        public const string Favourite = "Favourite";
        public const string Worksheet = "Worksheet";
    }

    /// <summary>
    /// The first three repeat the text of ParameterTypes.TEXT, TEXT_AREA and SECRET as separate
    /// literals, so changing one set leaves the other as it was; "Private" exists only here.
    /// </summary>
    public static class ConnectorParameterTypes
    {
        public const string TEXT = "Text";
        public const string TEXT_AREA = "Text Area";
        public const string SECRET = "Secret";
        public const string PRIVATE = "Private";
    }

    /// <summary>
    /// Job statuses of a custom action run; the same strings the code execution engines write
    /// (Dorlavex.Constants.CodeExecution.JobStatuses).
    /// </summary>
    public static class CustomActionJobStatuses
    {
        public const string Canceled = Dorlavex.Constants.CodeExecution.JobStatuses.CANCELED;
        public const string Complete = Dorlavex.Constants.CodeExecution.JobStatuses.COMPLETE;
        public const string Failed = Dorlavex.Constants.CodeExecution.JobStatuses.FAILED;
        public const string Queued = Dorlavex.Constants.CodeExecution.JobStatuses.QUEUED;
    }

    /// <summary>
    /// Stored as display text, including the symbol in "C#" and the space in "JSON Sync".
    /// </summary>
    public static class CustomActionLanguageTypes
    {
        public const string CSharp = "C#";
        public const string JsonSync = "JSON Sync";
        public const string SQL = "SQL";
    }

    /// <summary>
    /// The three kinds line up with the three parameter type subsets in ParameterTypes: Query,
    /// RebateCalculation and Scheduled.
    /// </summary>
    public static class CustomActionTypes
    {
        public const string Query = "Query";
        public const string RebateCalculation = "Rebate Calculation";
        public const string Scheduled = "Scheduled";
    }

    public static class Designer
    {
        /// <summary>
        /// Explicit numbers pin Expression to 0 and IfThen to 1, even if the members are reordered
        /// or others are inserted.
        /// </summary>
        public enum TransformType
        {
            Expression = 0,
            IfThen = 1
        }

        /// <summary>
        /// With 100 items per page, 250 items span three pages, and the last page holds 50.
        /// </summary>
        public const int MAPPING_DATA_TABLE_PAGE_SIZE = 100;

        /// <summary>
        /// Every value begins with "CL_", and names mostly match values after that prefix. The
        /// exceptions are ChangeLogDaysToSummariseChanged, which holds "CL_PeriodDaysChanged", and
        /// ChangeLogDatabaseClonedFrom, which holds "CL_ClonedFrom_", so search by value. Three
        /// values end with an underscore.
        /// </summary>
        public static class ChangeLog
        {
            public const string ChangeLogAutomaticRepair = "CL_AutomaticRepair";

            public const string ChangeLogBudgetStreamAdded = "CL_BudgetStreamAdded";
            public const string ChangeLogBudgetStreamDeleted = "CL_BudgetStreamDeleted";
            public const string ChangeLogBudgetStreamTitle = "CL_BudgetStreamTitle";

            public const string ChangeLogChildDimensionsCreatedAndMappedByInternalApi =
                "CL_ChildDimensionsCreatedAndMappedByInternalApi";

            public const string ChangeLogChildDimensionsAndMappingsUpdatedByInternalApi =
                "CL_ChildDimensionsAndMappingsUpdatedByInternalApi";

            public const string ChangeLogChildDimensionsUnmappedAndDeletedByInternalApi =
                "CL_ChildDimensionsUnmappedAndDeletedByInternalApi";

            public const string ChangeLogDatabaseEdited = "CL_DatabaseEdited";
            public const string ChangeLogDatabaseClonedFrom = "CL_ClonedFrom_";
            public const string ChangeLogDataItemMappingsClonedToNewDataItem = "CL_DataItemMappingsClonedToNewDataItem";
            public const string ChangeLogDataItemReplaced = "CL_DataItemReplaced";
            public const string ChangeLogDateAdded = "CL_DateAdded";
            public const string ChangeLogDateRemoved = "CL_DateRemoved";
            public const string ChangeLogDaysToSummariseChanged = "CL_PeriodDaysChanged";
            public const string ChangeLogDimensionAdded = "CL_DimensionAdded";
            public const string ChangeLogDimensionDataItemAdded = "CL_DimensionDataItemAdded";
            public const string ChangeLogDimensionDataItemMappingAdded = "CL_DimensionDataItemMappingAdded";
            public const string ChangeLogDimensionDataItemMappingRemoved = "CL_DimensionDataItemMappingRemoved";
            public const string ChangeLogDimensionDataItemRemoved = "CL_DimensionDataItemRemoved";
            public const string ChangeLogDimensionLink = "CL_DimensionLink";
            public const string ChangeLogDimensionLinkAdded = "CL_DimensionLinkAdded";
            public const string ChangeLogDimensionLinkRemoved = "CL_DimensionLinkRemoved";
            public const string ChangeLogDimensionPropertyAdded = "CL_DimensionPropertyAdded";
            public const string ChangeLogDimensionPropertyLink = "CL_DimensionPropertyLink";
            public const string ChangeLogDimensionPropertyLinkAdded = "CL_DimensionPropertyLinkAdded";
            public const string ChangeLogDimensionPropertyLinkRemoved = "CL_DimensionPropertyLinkRemoved";
            public const string ChangeLogDimensionPropertyRemoved = "CL_DimensionPropertyRemoved";
            public const string ChangeLogDimensionRemoved = "CL_DimensionRemoved";
            public const string ChangeLogMeasureAdded = "CL_MeasureAdded";
            public const string ChangeLogMeasureRemoved = "CL_MeasureRemoved";
            public const string ChangeLogPeriodTypeAdded = "CL_PeriodTypeAdded";
            public const string ChangeLogPeriodTypeRemoved = "CL_PeriodTypeRemoved";
            public const string ChangeLogRevertedFrom = "CL_RevertedFrom_";
            public const string ChangeLogSolutionInstalledFrom = "CL_SolutionInstalledFrom_";
            public const string ChangeLogStreamAdded = "CL_StreamAdded";
            public const string ChangeLogStreamCloned = "CL_StreamCloned";
            public const string ChangeLogStreamDataItemAdded = "CL_StreamDataItemAdded";
            public const string ChangeLogStreamDataItemMappingAdded = "CL_StreamDataItemMappingAdded";
            public const string ChangeLogStreamDataItemMappingRemoved = "CL_StreamDataItemMappingRemoved";
            public const string ChangeLogStreamDataItemRemoved = "CL_StreamDataItemRemoved";
            public const string ChangeLogStreamRemoved = "CL_StreamRemoved";
            public const string ChangeLogTransactionPropertyAdded = "CL_TransactionPropertyAdded";
            public const string ChangeLogTransactionPropertyLink = "CL_TransactionPropertyLink";
            public const string ChangeLogTransactionPropertyLinkAdded = "CL_TransactionPropertyLinkAdded";
            public const string ChangeLogTransactionPropertyLinkRemoved = "CL_TransactionPropertyLinkRemoved";
            public const string ChangeLogTransactionPropertyRemoved = "CL_TransactionPropertyRemoved";
        }

        public static class Options
        {
            /// <summary>
            /// nameof makes the value the identifier's own text, so renaming the constant also
            /// changes the string it holds.
            /// </summary>
            public const string SuppressEmptyDimensionsAndStreams = nameof(SuppressEmptyDimensionsAndStreams);
        }
    }

    /// <summary>
    /// The shared strings sit at the bottom, and three nested classes expose subsets of them: Query
    /// has all thirteen, RebateCalculation has five with no Secret, and Scheduled has six.
    /// </summary>
    public static class ParameterTypes
    {
        public static class QueryParameterTypes
        {
            /// <summary>
            /// The only TEXT in scope here is the enclosing ParameterTypes.TEXT; the sibling
            /// ConnectorParameterTypes.TEXT is not reached, though both hold "Text".
            /// </summary>
            public const string Text = TEXT;
            public const string TextArea = TEXT_AREA;
            public const string Secret = SECRET;
            public const string Date = DATE;
            public const string DateTime = DATE_TIME;
            public const string File = FILE;
            public const string Hidden = HIDDEN;
            public const string Lookup = LOOKUP;
            public const string Property = PROPERTY;
            public const string PropertyLookup = PROPERTY_LOOKUP;
            public const string SqlLookup = SQL_LOOKUP;
            public const string SqlTypeAhead = SQL_TYPE_AHEAD;
            public const string TypeAhead = TYPE_AHEAD;
        }

        public static class RebateCalculationParameterTypes
        {
            /// <summary>
            /// These are aliases of the outer constants, so the subsets cannot drift from them:
            /// changing ParameterTypes.DATE changes every Date here too.
            /// </summary>
            public const string Text = TEXT;
            public const string TextArea = TEXT_AREA;
            public const string Date = DATE;
            public const string DateTime = DATE_TIME;
            public const string Hidden = HIDDEN;
        }

        public static class ScheduledParameterTypes
        {
            public const string Text = TEXT;
            public const string TextArea = TEXT_AREA;
            public const string Secret = SECRET;
            public const string Date = DATE;
            public const string DateTime = DATE_TIME;
            public const string Hidden = HIDDEN;
        }

        public const string TEXT = "Text";
        public const string TEXT_AREA = "Text Area";
        public const string SECRET = "Secret";
        public const string DATE = "Date";
        public const string DATE_TIME = "Date Time";
        public const string FILE = "File";
        public const string HIDDEN = "Hidden";
        public const string LOOKUP = "Lookup";
        public const string PROPERTY = "Property";
        public const string PROPERTY_LOOKUP = "Property Lookup";
        public const string SQL_LOOKUP = "SQL Lookup";
        public const string SQL_TYPE_AHEAD = "SQL Type Ahead";
        public const string TYPE_AHEAD = "Type Ahead";
    }

    public static class PartnerUser
    {
        public const string Prefix = "partner_";
    }

    /// <summary>
    /// No explicit numbers, unlike TransformType: Dashboard is 0 and Favourite is 1 by declaration
    /// order, so reordering the members changes their numeric values.
    /// </summary>
    public enum SubscriptionType
    {
        Dashboard,
        Favourite
    }

    public static class WidgetFilterOrder
    {
        public const string First = "First";
        public const string Last = "Last";
    }

    /// <summary>
    /// "Query" has the same text as CustomActionTypes.Query, but the two are separate constants.
    /// </summary>
    public static class WidgetTypes
    {
        public const string Nested = "Nested";
        public const string Query = "Query";
        public const string Value = "Value";
        public const string Trend = "Trend";
    }
}
