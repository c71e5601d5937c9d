/*
 * Clears expired login attempts for each tenant as a Hangfire background job. Schedule lists
 * organisations through IJobHelper with the default exclusions and enqueues one CleanUp job per
 * subdomain. Each CleanUp runs in a session scope for its subdomain and resolves the login attempt
 * context from that scope. Failures are logged rather than rethrown, so a bad tenant does not fail
 * its job.
 */
using Hangfire;
using Dorlavex.Master.Contexts.Login;
using Dorlavex.Models.Master;
using Autofac;
using Shared.App.Session;

namespace Dorlavex.Hangfire
{
    public class LoginAttemptCleanUp : Base
    {
        public LoginAttemptCleanUp(IJobHelper jobHelper, IExplicitSessionScopeFactory explicitSessionScopeFactory)
        {
            JobHelper = jobHelper;
            ExplicitSessionScopeFactory = explicitSessionScopeFactory;
        }

        private const string LOG_COMPONENT = "USER";

        private IJobHelper JobHelper { get; }

        private IExplicitSessionScopeFactory ExplicitSessionScopeFactory { get; }

        public void CleanUp(string subdomain = null)
        {
            try
            {
                // Checked again at run time because the job may run after Schedule read the
                // organisation's state.
                if (Cloudy.IsLockedCloudOrg(subdomain))
                {
                    // Don't process orgs in locked mode
                    return;
                }

                // The scope ties the resolved context to this subdomain's session and disposes it
                // once the clear finishes.
                using (var scope = ExplicitSessionScopeFactory.CreateNewScope(subdomain))
                {
                    var attemptsContext = scope.Resolve<IUserLoginAttemptContext>();
                    attemptsContext.ClearExpiredAttempts();
                }
            }
            catch (System.Exception ex)
            {
                // Logged against the tenant's master connection string, so the error is recorded
                // for the tenant that failed.
                LogException(ex, LOG_COMPONENT, GetMasterConnectionString(subdomain));
            }
        }

        public void Schedule()
        {
            try
            {
                var organisations = JobHelper.GetHangfireOrganisations();

                foreach (var org in organisations)
                {
                    // Hangfire records the argument value when enqueuing, so each job gets its own
                    // org's subdomain; on premises this is null.
                    BackgroundJob.Enqueue(() => CleanUp(org.Subdomain));
                }
            }
            catch (System.Exception ex)
            {
                Cloudy.LogException(ex, null, LOG_COMPONENT, "Exception scheduling login attempt clean up.");
            }
        }
    }
}
