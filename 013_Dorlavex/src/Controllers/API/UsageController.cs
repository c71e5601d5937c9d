/*
 * Provides superuser-only endpoints that report database usage. The user-databases route fixes the
 * previous calendar month as the period and loads every database from the repository. It asks the
 * usage calculator for summaries of those database IDs, inner-joins the two by ID into
 * `UserDatabaseUsageSummary` rows, and sorts them by a property named in the query string. The
 * system-databases route yields a single row for the sync database, sized by the sync size
 * calculator.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DatabaseUsage;
using Dorlavex.Master.Services.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/usage")]
    public class UsageController : BaseApiController
    {
        public UsageController(
            ISyncDatabaseSizeCalculator syncDatabaseSizeCalculator,
            IDatabaseUsageSummaryCalculator databaseUsageSummaryCalculator,
            IAuthorisationRequestor authorisationRequestor,
            IDatabaseRepository databaseRepository)
        {
            SyncDatabaseSizeCalculator = syncDatabaseSizeCalculator;
            DatabaseUsageSummaryCalculator = databaseUsageSummaryCalculator;
            AuthorisationRequestor = authorisationRequestor;
            DatabaseRepository = databaseRepository;
        }

        /// <summary>
        /// Equals 1 / 3,600,000, turning milliseconds into hours. For example, 5,400,000 ms × this
        /// = 1.5 hours.
        /// </summary>
        private const double MILLISEC_TO_HOUR = 2.7777777777777776E-07;

        private ISyncDatabaseSizeCalculator SyncDatabaseSizeCalculator { get; }
        private IDatabaseUsageSummaryCalculator DatabaseUsageSummaryCalculator { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private IDatabaseRepository DatabaseRepository { get; }


        [HttpGet]
        [Route("user-databases")]
        public IEnumerable<UserDatabaseUsageSummary> GetUserDatabaseUsageSummaries(
            [FromUri] string sortColumn = "name",
            [FromUri] bool sortDescending = true)
        {
            // This method does not contain `yield`, so the check runs as soon as the action is
            // called, before any data is read.
            if (!AuthorisationRequestor.IsSuperUser())
            {
                throw new NotAuthorisedException("User is not authorised to retrieve database usage");
            }

            // Traced for a UTC date of 15 March: `thisMonth` is 1 March, `lastMonth` is 1 February
            // and `lastDayOfLastMonth` is the last day of February. In January, `AddMonths(-1)`
            // rolls back to December of the previous year.
            var thisMonth = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1);
            var lastMonth = thisMonth.AddMonths(-1);
            var lastDayOfLastMonth = thisMonth.AddDays(-1);

            var timePeriod = new TimePeriod {
                Start = lastMonth,
                End = lastDayOfLastMonth
            };

            // The match ignores case, so the default "name" finds `Name`. If no public property
            // matches, `sortProperty` is null and the selector throws once the sort runs.
            PropertyInfo sortProperty = typeof(UserDatabaseUsageSummary)
                .GetProperty(sortColumn,
                    BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
            // Values come back boxed as `object`, so ordering uses the default comparer on
            // whatever runtime type the property holds.
            Func<UserDatabaseUsageSummary, object> orderSelector = (UserDatabaseUsageSummary summary) => { return sortProperty.GetValue(summary, null); };

            IEnumerable<UserDatabaseUsageSummary> summaries = GetUserDatabaseUsageSummaries(timePeriod);
            // Sorting is deferred until the response is enumerated. With the default of true,
            // names sort from Z to A.
            return sortDescending
                ? summaries.OrderByDescending(orderSelector)
                : summaries.OrderBy(orderSelector);
        }

        [HttpGet]
        [Route("system-databases")]
        public IEnumerable<SystemDatabaseUsageSummary> GetSystemDatabaseUsageSummaries()
        {
            // This method contains `yield return`, so it is an iterator. The check, and the size
            // lookup below, run only when the result is first enumerated, not when the action is
            // called.
            if (!AuthorisationRequestor.IsSuperUser())
            {
                throw new NotAuthorisedException("User is not authorised to retrieve database usage");
            }

            var syncDetails = SyncDatabaseSizeCalculator.GetSize();

            yield return new SystemDatabaseUsageSummary
            {
                Name = syncDetails.DatabaseName,
                DisplayName = "Sync",
                SizeInMegabytes = syncDetails.SizeInMegabytes
            };
        }

        /// <summary>
        /// Also an iterator, so the repository and calculator calls happen only when the caller
        /// starts enumerating.
        /// </summary>
        private IEnumerable<UserDatabaseUsageSummary> GetUserDatabaseUsageSummaries(TimePeriod timePeriod)
        {
            var databases = DatabaseRepository.GetAll(true);
            var databaseIds = databases.Select(db => db.ID);

            // The `HashSet` removes duplicate IDs before the calculator receives them.
            IEnumerable<DatabaseUsageSummary> usageSummaries = DatabaseUsageSummaryCalculator.GetUsageSummariesForPeriod(new HashSet<int>(databaseIds), timePeriod);

            // This is an inner join. A database with no matching usage summary produces no row,
            // and two summaries for one ID produce two rows.
            IEnumerable<UserDatabaseUsageSummary> joinedSummaries = databases.Join(
                usageSummaries,
                    database => database.ID,
                    summary => summary.DatabaseId,
                    (database, summary) => new UserDatabaseUsageSummary
                    {
                        Id = database.ID,
                        Name = database.Name,
                        DisplayName = database.Title,
                        Status = database.Status,
                        NumberBuildsForPeriod = summary.NumberBuildsForPeriod,
                        LastSuccessfulBuildDuration = summary.LastSuccessfulBuildDuration.TotalMilliseconds,
                        ComputationalUnits = summary.TotalBuildTimeForPeriod.TotalMilliseconds * MILLISEC_TO_HOUR,
                        SizeInMegabytes = summary.SizeInMegabytes,
                        BuildSchedule = database.BuildScheduleJSON == null ? null : BuildSchedule.FromJson(database.BuildScheduleJSON),
                        IsAvailable = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name).IsAvailable,
                        IsDesigned = database.IsDesigned,
                        LastAccessed = database.LastAccessed,
                        IsSuspended = database.IsSuspended
                    });

            foreach (var joinedSummary in joinedSummaries)
            {
                yield return joinedSummary;
            }
        }
    }

    /// <summary>
    /// Row returned by the user-databases route. Its public property names are the values
    /// `sortColumn` accepts, in any letter case.
    /// </summary>
    public class UserDatabaseUsageSummary
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }

        /// <summary>
        /// Serialised as the enum member's name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public DatabaseStatus Status { get; set; }

        public int NumberBuildsForPeriod { get; set; }
        public double LastSuccessfulBuildDuration { get; set; }
        public double ComputationalUnits { get; set; }
        public decimal SizeInMegabytes { get; set; }
        public BuildSchedule BuildSchedule { get; set; }
        public bool IsAvailable { get; set; }
        public bool IsDesigned { get; set; }
        public bool IsSuspended { get; set; }
        public DateTimeOffset? LastAccessed { get; set; }
    }
}
