/*
 * Runs job logic for one subdomain inside a Dorlavex.AppContext built from an explicit session,
 * and returns without running it when Cloudy reports the organisation as a locked cloud org. An
 * exception from the lock check, from creating the context or from the logic is written to the
 * NLog logger. It is then recorded through the master error logger of a second, freshly created
 * context under the given component name.
 */
using System;
using NLog;
using Dorlavex.Models.Master;
using Shared.App;
using Shared.App.Session;

namespace Dorlavex.Models.Hangfire
{
    public static class HangfireContextHelper
    {
        public static void RunInDorlavexUserAppContextForActiveOrganisation(string subdomain, string component, ILogger nlogLogger, Action<Dorlavex.AppContext> taskLogic)
        {
            try
            {
                if (Cloudy.IsLockedCloudOrg(subdomain))
                {
                    return;
                }

                // They appear to be actively subscriped (cloud) or a valid on-prem organisation
                using (var dorlavexUserAppContext = new Dorlavex.AppContext(
                    CurrentSession.CreateExplicit("dorlavex", subdomain, new IsCloudy())
                ))
                {
                    taskLogic(dorlavexUserAppContext);
                }
            }
            catch (Exception exception)
            {
                nlogLogger.Error(exception);
                using (var dorlavexUserAppContext = new Dorlavex.AppContext(
                    CurrentSession.CreateExplicit("dorlavex", subdomain, new IsCloudy())))
                {
                    dorlavexUserAppContext.Master.LogErrorLogger.LogException(exception, component, null, null);
                }
            }
        }
    }
}
