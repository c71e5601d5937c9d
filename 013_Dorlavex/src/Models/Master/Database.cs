/*
 * Holds the entity classes for a master catalogue of databases, plus a few helpers on `Database`
 * that run SQL on a supplied connection. Those helpers read a dashboard logo blob, list the
 * distinct values of a dimension property, find sibling databases, and check user access.
 * `DefinedPeriod` stores four time moments (current start/end, previous start/end). Each moment is
 * either an actual date or an offset, kept as five flat properties that private setters reach by
 * reflection, building the property name from two enum values. `Export`, `ExportDatabase` and
 * `DatabaseHistory` are plain records linked to `Database` through ID and navigation properties.
 */
using static Dorlavex.Database.Constants;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Helpers.Settings;
using Dorlavex.Master.Models;
using Dorlavex.Query;
using Dorlavex.Query.Extensions;
using static Dorlavex.QueryModels.QueryXml;
using Shared.Extensions;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using DatabaseAction = Dorlavex.Master.Contexts.DatabaseAction;
using Moment = Dorlavex.Database.Metadata.Moment;
using Property = Dorlavex.Database.Metadata.Property;

namespace Dorlavex.Models.Master
{
    public class Database : IDatabaseModel, IManageableSettings<Setting>
    {
        /// <summary>
        /// Every navigation collection starts as an empty `HashSet`, so a new instance can be
        /// queried with `Any`, `Max` or `FirstOrDefault` before anything is loaded into it.
        /// </summary>
        public Database()
        {
            CustomViews = new HashSet<CustomView>();
            DefinedPeriods = new HashSet<DefinedPeriod>();
            ExportDatabases = new HashSet<ExportDatabase>();
            Favourites = new HashSet<Favourite>();
            LogActivities = new HashSet<LogActivity>();
            Settings = new HashSet<Setting>();
            UserDatabases = new HashSet<UserDatabase>();
            UserMeasureFormattings = new HashSet<UserMeasureFormatting>();
            Widgets = new HashSet<Widget>();
            Versions = new HashSet<Version>();
            DatabaseHistories = new HashSet<DatabaseHistory>();
            Owners = new HashSet<User>();
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public DateTime? NextRun { get; set; }
        public string Status { get; set; }
        public string BuildJobID { get; set; }
        public int? VersionID { get; set; }
        public bool? BuildJobCancellationRequested { get; set; }
        public int? SolutionID { get; set; }
        public string SolutionItemIdentifier { get; set; }
        public string Type { get; set; }
        public string BuildScheduleJSON { get; set; }
        public int TriggerBuildFlags { get; set; }
        public DateTimeOffset? LastVerified { get; set; }
        public DateTimeOffset? LastAccessed { get; set; }
        public bool IsSuspended { get; set; }
        public string BuildViewsStrategy { get; set; }
        public Guid GlobalID { get; set; }

        public virtual ICollection<CustomView> CustomViews { get; set; }
        public virtual ICollection<DefinedPeriod> DefinedPeriods { get; set; }
        public virtual ICollection<ExportDatabase> ExportDatabases { get; set; }
        public virtual ICollection<Favourite> Favourites { get; set; }
        public virtual ICollection<LogActivity> LogActivities { get; set; }
        public virtual ICollection<Setting> Settings { get; set; }
        public virtual ICollection<UserDatabase> UserDatabases { get; set; }
        public virtual ICollection<UserMeasureFormatting> UserMeasureFormattings { get; set; }
        public virtual ICollection<Widget> Widgets { get; set; }
        public virtual ICollection<Version> Versions { get; set; }
        public virtual ICollection<DatabaseHistory> DatabaseHistories { get; set; }
        public virtual Solution Solution { get; set; }
        public virtual ICollection<User> Owners { get; set; }

        private decimal? _size;
        /// <summary>
        /// Filled on the first `GetSubDatabases` call and returned unchanged afterwards, whichever
        /// connection is passed later; an empty result is cached too.
        /// </summary>
        private List<string> _subdatabaseNames;
        /// <summary>
        /// Passes this instance to a `SettingsManager` to read the `UseABSwapMethod` setting
        /// (default `false`), then hands `Name` and that flag to `GetBuildDatabaseName`.
        /// </summary>
        public string DatabaseBuildName => DatabaseAction.GetBuildDatabaseName.Get(Name, new SettingsManager<Setting>(this).GetBooleanSetting("UseABSwapMethod", false));
        public bool IsDesigned { get; set; }
        public bool HasVersionWithNumberGreaterThanZero { get; set; }
        public bool IsFinance => Type == "Finance";

        /// <summary>
        /// Opens the connection if it is not open and leaves it open afterwards. Returns `null`
        /// when no row is found and also when any exception occurs, so callers cannot tell a
        /// missing logo from a failed query.
        /// </summary>
        public static byte[] GetImage(SqlConnection connection)
        {
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            try
            {
                // The subquery takes the image ID from the `Options` row keyed `DashboardLogo`;
                // the outer query returns that image's bytes.
                using (SqlCommand command = new SqlCommand(@"SELECT Image FROM Images WHERE ID = (SELECT Value FROM Options WHERE ID = 'DashboardLogo')", connection))
                using (SqlDataReader data = command.ExecuteReader())
                {
                    if (data.Read())
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // Copies the blob in 256-byte chunks, and the loop stops at the first
                            // chunk shorter than 256. A 600-byte image reads 256, 256, then 88 and
                            // stops. A 512-byte image needs a third call that returns 0, writes
                            // nothing and ends the loop.
                            long pos = 0;
                            long read;
                            byte[] buffer;
                            do
                            {
                                buffer = new byte[256];
                                read = data.GetBytes(0, pos, buffer, 0, 256);
                                ms.Write(buffer, 0, (int)read);

                                pos += read;
                            } while (read == 256);

                            byte[] blob = ms.ToArray();
                            return blob;
                        }
                    }
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns `null` when the dimension or property name is not found, when either name
        /// matches more than once (`SingleOrDefault` throws and the catch swallows it), or on any
        /// query failure. Returns an empty list when the column holds only blank values.
        /// </summary>
        public static List<string> GetPropertyValues(SqlConnection sqlConnection, DatabaseMetadata metadata, string dimensionName, string propertyName)
        {
            try
            {
                Dimension dimension = metadata.Dimensions.SingleOrDefault(d => d.Name == dimensionName);
                if (dimension == null)
                {
                    return null;
                }
                Property property = dimension.Properties.SingleOrDefault(p => p.Name == propertyName);
                if (property == null)
                {
                    return null;
                }

                List<string> result = new List<string>();
                // The `Code` property maps to the `LinkField` column, and every other property
                // maps to `Cat_` plus its ID. For example, property ID 7 in dimension ID 3 gives
                // `SELECT DISTINCT Cat_7 FROM Entity_3 ORDER BY Cat_7`. `Code` must still exist as
                // a property, because the lookup above runs first.
                string fieldName = propertyName == "Code" ? "LinkField" : "Cat_" + property.ID;
                string query = $"SELECT DISTINCT {fieldName} FROM Entity_{dimension.ID} ORDER BY {fieldName}";
                DataTable dataTable = sqlConnection.DataTable(query);
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    string value = dataRow[0].ToString();
                    // Database nulls come through as `DBNull`, whose `ToString` is empty, so they
                    // are dropped here along with whitespace-only values.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        // Integer columns are parsed back and written with the invariant culture.
                        // Double and decimal columns are reparsed as `decimal`, so a current
                        // culture that writes 1,5 yields "1.5". A double outside `decimal`'s range
                        // makes `Parse` throw, and the catch then turns the whole result into
                        // `null`.
                        if (dataTable.Columns[0].DataType.Name.EqualsOneOf(new[] { "Int16", "Int32", "Int64" }))
                        {
                            value = long.Parse(value).ToString(CultureInfo.InvariantCulture);
                        }
                        if (dataTable.Columns[0].DataType.Name.EqualsOneOf(new[] { "Double", "Decimal" }))
                        {
                            value = decimal.Parse(value).ToString(CultureInfo.InvariantCulture);
                        }
                        result.Add(value);
                    }
                }
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Does nothing if the user already has a link to this database. Otherwise it grants access
        /// with whatever period `FirstOrDefault` yields from the unordered set.
        /// </summary>
        public void AddUserAccess(User user, DorlavexMaster master)
        {
            if (user.UserDatabases.Any(x => x.DatabaseID == ID))
            {
                return;
            }

            // When this database has no defined periods, `null` is passed. The overload's `Any`
            // over an empty set then never evaluates `definedPeriod.ID`, so it returns without
            // adding access rather than throwing.
            AddUserAccess(user, DefinedPeriods.FirstOrDefault(), master);
        }

        public void AddUserAccess(User user, DefinedPeriod definedPeriod, DorlavexMaster master)
        {
            // The period must belong to this database, matched by ID, or no access is added.
            if (user.UserDatabases.Any(x => x.DatabaseID == ID) || !DefinedPeriods.Any(edp => edp.ID == definedPeriod.ID))
            {
                return;
            }

            // `Sequence` places the new entry after the user's existing ones. Existing sequences 1
            // and 3 give 4; a user with no entries gets `Max` = `null`, so `?? 0` plus 1 gives 1.
            var userDatabase = new UserDatabase
            {
                User = user,
                Database = this,
                DefaultPeriod = definedPeriod,
                Sequence = (user.UserDatabases.Max(ub => ub.Sequence) ?? 0) + 1,
            };

            // The link is only added to the context's set; saving changes is left to the caller.
            master.UserDatabases.Add(userDatabase);
        }

        public Setting CreateSetting(string name, string value) => new Setting { Name = name, Value = value };

        public ICollection<Setting> GetSettings() => Settings;

        public List<string> GetSubDatabases(SqlConnection sqlConnection)
        {
            if (_subdatabaseNames == null)
            {
                _subdatabaseNames = new List<string>();
                // The pattern is `Name` plus `_%`. In `LIKE`, `_` matches any single character, so
                // for `Sales` the pattern accepts `Sales_A` and also `SalesA`. Wildcard characters
                // inside `Name` act as wildcards as well.
                string query = "SELECT name FROM [master].[sys].[databases] WHERE state_desc = 'ONLINE' and name like @namePattern";
                foreach (DataRow dataRow in sqlConnection.DataTable(query, new SqlParameter("@namePattern", Name + "_%")).Rows)
                {
                    try
                    {
                        string databaseName = (string)dataRow["name"];
                        // Each candidate counts only if it contains an object named `Quanta`. Any
                        // `]` in the name is doubled so the bracketed identifier stays intact.
                        string isDorlavexDatabaseQuery = "SELECT CASE WHEN EXISTS (SELECT * FROM [" + databaseName.Replace("]", "]]") + "].[sys].[objects] WHERE name = 'Quanta') THEN CONVERT(BIT, 1) ELSE CONVERT(BIT, 0) END AS 'IsDorlavexDatabase'";
                        // Comparing with `true` means any other result, including a null one,
                        // skips the database.
                        if (sqlConnection.Boolean(isDorlavexDatabaseQuery) == true)
                        {
                            _subdatabaseNames.Add(databaseName);
                        }
                    }
                    catch
                    {
                        // something went wrong
                    }
                }
            }
            return _subdatabaseNames;
        }

        /// <summary>
        /// `Single` throws both when the user has no entry for this database and when there are
        /// several, so duplicate entries also make this return `false`.
        /// </summary>
        public bool IsAuthorised(User user)
        {
            try
            {
                user.UserDatabases.Single(udb => udb.DatabaseID == ID);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsBuilding() => Status == "Building";

        /// <summary>
        /// Any exception from the readiness check is reported as not ready.
        /// </summary>
        public bool IsReady(IWrappedSqlConnection sqlConnection)
        {
            try
            {
                return Shared.Utilities.DorlavexDatabaseIsReady(sqlConnection, Name);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Each moment's data lives in five properties named by joining a `MomentPrefix` value and a
    /// `MomentProperty` value. The budget moments have matching columns, but they have no prefix in
    /// the enum, so the reflection setters below cannot reach them.
    /// </summary>
    public class DefinedPeriod : IDefinedPeriod
    {
        /// <summary>
        /// The member names must match the property-name prefixes exactly. If a name has no
        /// matching property, `GetProperty` returns `null` and `SetMomentProperty` fails at run
        /// time.
        /// </summary>
        public enum MomentPrefix
        {
            CurrentStart,
            CurrentEnd,
            PreviousStart,
            PreviousEnd,
        }

        public enum MomentProperty
        {
            IsOffset,
            Actual,
            Offset,
            OffsetType,
            OffsetPeriodTypeID,
        }

        public DefinedPeriod()
        {
            UserDatabases = new HashSet<UserDatabase>();
        }

        public int ID { get; set; }
        public int DatabaseID { get; set; }
        public int? UserID { get; set; }
        public int TypeID { get; set; }
        public string Name { get; set; }
        public bool IsReversed { get; set; }
        public bool CurrentStartIsOffset { get; set; }
        public DateTime? CurrentStartActual { get; set; }
        public string CurrentStartOffsetType { get; set; }
        public int? CurrentStartOffset { get; set; }
        public int? CurrentStartOffsetPeriodTypeID { get; set; }
        public bool CurrentEndIsOffset { get; set; }
        public DateTime? CurrentEndActual { get; set; }
        public string CurrentEndOffsetType { get; set; }
        public int? CurrentEndOffset { get; set; }
        public int? CurrentEndOffsetPeriodTypeID { get; set; }
        public bool PreviousStartIsOffset { get; set; }
        public DateTime? PreviousStartActual { get; set; }
        public string PreviousStartOffsetType { get; set; }
        public int? PreviousStartOffset { get; set; }
        public int? PreviousStartOffsetPeriodTypeID { get; set; }
        public bool PreviousEndIsOffset { get; set; }
        public DateTime? PreviousEndActual { get; set; }
        public string PreviousEndOffsetType { get; set; }
        public int? PreviousEndOffset { get; set; }
        public int? PreviousEndOffsetPeriodTypeID { get; set; }
        public string CurrentStartPeriodName { get; set; }
        public string CurrentEndPeriodName { get; set; }
        public string PreviousStartPeriodName { get; set; }
        public string PreviousEndPeriodName { get; set; }
        public bool? BudgetStartIsOffset { get; set; }
        public DateTime? BudgetStartActual { get; set; }
        public int? BudgetStartOffset { get; set; }
        public string BudgetStartPeriodName { get; set; }
        public bool? BudgetEndIsOffset { get; set; }
        public DateTime? BudgetEndActual { get; set; }
        public int? BudgetEndOffset { get; set; }
        public string BudgetEndPeriodName { get; set; }
        public string BudgetStartOffsetType { get; set; }
        public int? BudgetStartOffsetPeriodTypeID { get; set; }
        public string BudgetEndOffsetType { get; set; }
        public int? BudgetEndOffsetPeriodTypeID { get; set; }

        public virtual Database Database { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<UserDatabase> UserDatabases { get; set; }

        /// <summary>
        /// Another name for `TypeID`; reads and writes go straight through to it.
        /// </summary>
        public int PeriodTypeID { get => TypeID; set => TypeID = value; }
        public bool IsTypeAvailable(DatabaseMetadata databaseMetadata)
        {
            // Requires the `Database` navigation to be loaded and the metadata to contain a period
            // type whose ID equals `TypeID`.
            return Database != null && databaseMetadata.PeriodTypes.Any(pt => pt.ID == TypeID);
        }

        /// <summary>
        /// `current` supplies the current span and `variance` the previous span, and all four
        /// moments end up as actual dates with their offsets cleared. If the type matches no case,
        /// `TypeID` keeps its old value and all four moments are still written as `DateTime`'s
        /// default value.
        /// </summary>
        public void SetFromQueryXmlSpans(Period current, Period variance, DatabaseMetadata databaseMetadata)
        {
            DateTime currentStart = default(DateTime);
            DateTime currentEnd = default(DateTime);
            DateTime previousStart = default(DateTime);
            DateTime previousEnd = default(DateTime);

            IsReversed = current.IsReversed;
            switch (current.Type)
            {
                // Year spans run from January 1 of the start year to December 31 of the end year.
                case "Year":
                    TypeID = (int)DefaultPeriodType.Year;
                    currentStart = DateTime.Parse($"{current.StartYear}-01-01");
                    currentEnd = DateTime.Parse($"{current.EndYear}-12-31");
                    previousStart = DateTime.Parse($"{variance.StartYear}-01-01");
                    previousEnd = DateTime.Parse($"{variance.EndYear}-12-31");
                    break;
                case "Month":
                    TypeID = (int)DefaultPeriodType.Month;
                    currentStart = DateTime.Parse($"{current.StartYear}-{current.StartMonth}-01");
                    // The end date is the last day of the end month: take its first day, add one
                    // month, then subtract one day. An end month of February therefore gives the
                    // 28th or the 29th.
                    DateTime currentTemp = DateTime.Parse($"{current.EndYear}-{current.EndMonth}-01");
                    currentTemp = currentTemp.AddMonths(1);
                    currentEnd = currentTemp.AddDays(-1);
                    previousStart = DateTime.Parse($"{variance.StartYear}-{variance.StartMonth}-01");
                    DateTime previousTemp = DateTime.Parse($"{variance.EndYear}-{variance.EndMonth}-01");
                    previousTemp = previousTemp.AddMonths(1);
                    previousEnd = previousTemp.AddDays(-1);
                    break;
                case "Day":
                    TypeID = (int)DefaultPeriodType.Day;
                    currentStart = DateTime.Parse($"{current.StartYear}-{current.StartMonth}-{current.StartDay}");
                    currentEnd = DateTime.Parse($"{current.EndYear}-{current.EndMonth}-{current.EndDay}");
                    previousStart = DateTime.Parse($"{variance.StartYear}-{variance.StartMonth}-{variance.StartDay}");
                    previousEnd = DateTime.Parse($"{variance.EndYear}-{variance.EndMonth}-{variance.EndDay}");
                    break;
                case "Custom":
                    // `Single` throws if no period type or moment has the given name, or if
                    // several do. By then `IsReversed` and `TypeID` have already been changed,
                    // while the moment properties are left as they were.
                    TypeID = databaseMetadata.PeriodTypes.Single(t => t.Name == current.CustomPeriodType).ID;
                    List<Moment> moments = this.GetPeriodType(databaseMetadata).Moments;
                    currentStart = moments.Single(m => m.Name == current.CustomStart).Start;
                    currentEnd = moments.Single(m => m.Name == current.CustomEnd).End;
                    previousStart = moments.Single(m => m.Name == variance.CustomStart).Start;
                    previousEnd = moments.Single(m => m.Name == variance.CustomEnd).End;
                    break;
            }

            SetMomentActual(MomentPrefix.CurrentStart, currentStart);
            SetMomentActual(MomentPrefix.CurrentEnd, currentEnd);
            SetMomentActual(MomentPrefix.PreviousStart, previousStart);
            SetMomentActual(MomentPrefix.PreviousEnd, previousEnd);
        }

        /// <summary>
        /// All five properties are assigned, so any offset data left from an earlier offset setting
        /// is cleared to `null`.
        /// </summary>
        private void SetMomentActual(MomentPrefix moment, DateTime dateTime)
        {
            SetMomentProperty(moment, MomentProperty.Actual, dateTime);
            SetMomentProperty(moment, MomentProperty.IsOffset, false);
            SetMomentProperty(moment, MomentProperty.Offset, null);
            SetMomentProperty(moment, MomentProperty.OffsetPeriodTypeID, null);
            SetMomentProperty(moment, MomentProperty.OffsetType, null);
        }

        /// <summary>
        /// The offset counts in the definition's own period type (`TypeID`); the same holds for the
        /// second-most-recent and standard variants below.
        /// </summary>
        private void SetMomentMostRecent(MomentPrefix moment, int value)
        {
            SetMomentOffset(moment, OffsetType.MostRecent, value, TypeID);
        }

        private void SetMomentOffset(MomentPrefix moment, OffsetType offsetType, int value, int periodTypeID)
        {
            // This mirrors `SetMomentActual`: the actual date is cleared and the offset kind is
            // stored as the enum's name.
            SetMomentProperty(moment, MomentProperty.Actual, null);
            SetMomentProperty(moment, MomentProperty.IsOffset, true);
            SetMomentProperty(moment, MomentProperty.Offset, value);
            SetMomentProperty(moment, MomentProperty.OffsetPeriodTypeID, periodTypeID);
            SetMomentProperty(moment, MomentProperty.OffsetType, offsetType.ToString());
        }

        private void SetMomentProperty(MomentPrefix moment, MomentProperty momentProperty, object value)
        {
            const string format = "{0}{1}";
            // Builds the property name from the two enum values, for example `CurrentStart` and
            // `Offset` give `CurrentStartOffset`.
            var prop = GetType().GetProperty(string.Format(format, moment, momentProperty));
            var propType = prop.PropertyType;
            // Rejects `null` for a non-nullable value type: `null` for `CurrentStartIsOffset` (a
            // `bool`) throws `ArgumentNullException`. `null` for `CurrentStartOffset` (an `int?`)
            // is allowed.
            if (value == null && propType.IsValueType && Nullable.GetUnderlyingType(propType) == null)
            {
                throw new System.ArgumentNullException(nameof(value), prop.Name + " can not be assigned a value of null.");
            }
            // A boxed `int` passes for an `int?` property and a `DateTime` for a `DateTime?`,
            // because a nullable type counts as assignable from its underlying type. A string for
            // an `int?` throws `ArgumentException`.
            if (value != null && !propType.IsAssignableFrom(value.GetType()))
            {
                throw new System.ArgumentException(prop.Name + " can not be assigned value of type " + value.GetType().Name + ".");
            }
            prop.SetValue(this, value);
        }

        private void SetMomentSecondMostRecent(MomentPrefix moment, int value)
        {
            SetMomentOffset(moment, OffsetType.SecondMostRecent, value, TypeID);
        }

        private void SetMomentStandardOffset(MomentPrefix moment, int value)
        {
            SetMomentOffset(moment, OffsetType.Standard, value, TypeID);
        }
    }

    public class Export
    {
        /// <summary>
        /// The collections start empty, so navigation sets are non-null on a new instance.
        /// </summary>
        public Export()
        {
            ExportDatabases = new HashSet<ExportDatabase>();
            Parameters = new HashSet<Parameter>();
            Users = new HashSet<User>();
        }

        public int ID { get; set; }
        public string GroupName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public string Type { get; set; }
        public int? SolutionID { get; set; }
        public string SolutionItemIdentifier { get; set; }
        public string Language { get; set; }
        public string Code { get; set; }
        public DateTime? NextRun { get; set; }
        public string ScheduleJSON { get; set; }
        public string JobID { get; set; }
        public string JobStatus { get; set; }
        public string JobMessage { get; set; }
        public DateTime? JobStart { get; set; }
        public DateTime? JobSubmitted { get; set; }
        public DateTime? JobFinished { get; set; }
        public bool HideParametersInExport { get; set; }

        public virtual ICollection<ExportDatabase> ExportDatabases { get; set; }
        public virtual ICollection<Parameter> Parameters { get; set; }
        public virtual ICollection<User> Users { get; set; }
        public virtual Solution Solution { get; set; }
    }

    /// <summary>
    /// Links one `Export` to one `Database` by their IDs, alongside the matching navigation
    /// properties.
    /// </summary>
    public class ExportDatabase
    {
        public int ID { get; set; }
        public int ExportID { get; set; }
        public int DatabaseID { get; set; }
        public string Stream { get; set; }
        public string Dimension { get; set; }
        public string Property { get; set; }

        public virtual Database Database { get; set; }
        public virtual Export Export { get; set; }
    }

    /// <summary>
    /// Unlike the other classes here, this one has no navigation properties; it links to its
    /// database only through `DatabaseID`.
    /// </summary>
    public class DatabaseHistory
    {
        public int ID { get; set; }
        public int DatabaseID { get; set; }
        public int TypeID { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool? IsCurrent { get; set; }
        public int? ParentTypeID { get; set; }
    }
}
