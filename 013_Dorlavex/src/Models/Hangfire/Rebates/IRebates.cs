/*
 * Queues rebates work: project updates per database, with an optional calculation run, and
 * calculation runs either by calculation or by database ID.
 */
namespace Dorlavex.Models.Hangfire.Rebates
{
    public interface IRebates
    {
        void QueueProjectUpdatesForDatabase(string masterSqlConnectionString,
            Dorlavex.Master.Models.Database database, bool runCalculation, string subdomain);

        /// <summary>
        /// Schedule defaults to null, so callers can queue a calculation without passing a
        /// schedule.
        /// </summary>
        void QueueRunCalculation(AppContext appContext, Dorlavex.Rebates.Models.Calculation calculation,
            Dorlavex.Rebates.Models.Schedule schedule = null);

        void QueueRunCalculation(AppContext dorlavexUserAppContext, int databaseId);

        void UpdateProject(string subdomain, int databaseID, bool runCalculation);
    }
}
