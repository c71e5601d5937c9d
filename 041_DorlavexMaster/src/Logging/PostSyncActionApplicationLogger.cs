/*
 * Writes one Info-level line through NLog per attempt to change an organisation's post-sync
 * action; a failure is logged at Info as well. Both lines use the organisation's ID and subdomain
 * from the session summary.
 */
using Dorlavex.Identity;
using Dorlavex.Master.App;
using NLog;

namespace Dorlavex.Master.Logging
{
    /// <summary>
    /// Writes one application log line per post-sync action change: who changed which
    /// organisation's action, and whether it worked.
    /// </summary>
    public static class PostSyncActionApplicationLogger
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static void LogResult(string attempt, string success, bool isSuccess, ISessionSummary sessionSummary)
        {
            // Null when the organisation has no subdomain, so both messages can still be written.
            var subdomain = sessionSummary.Organisation.Subdomain.GetValueOrDefault((Subdomain)null);

            // On success, `attempt` fills the requestType slot and the user's attribution is
            // named. On failure, `success` fills that slot and no user is named.
            if (isSuccess)
            {
                Logger.Info("User {username} has {requestType} a Post-sync Action for {organisation.guid} with subdomain '{subdomain}'.",
                    sessionSummary.Attribution, attempt, sessionSummary.Organisation.ID, subdomain);
            }
            else
            {
                Logger.Info("{requestType} of Post-sync Action for {organisation.guid} with subdomain '{subdomain}' has failed.",
                    success, sessionSummary.Organisation.ID, subdomain);
            }
        }
    }
}
