/*
 * Runs one task request against each organisation the provider delegate returns. Failures go to
 * the logger delegate as exception, subdomain, task type and message.
 */
using System;
using System.Collections.Generic;
using static Dorlavex.Hangfire.JobHelper;

namespace Dorlavex.Models.Hangfire
{
    public class OrganisationTaskRunner
    {
        public OrganisationTaskRunner(Func<IEnumerable<HangfireOrganisation>> organisationProvider, Action<Exception, string, string, string> logger)
        {
            this.OrganisationProvider = organisationProvider;
            this.Logger = logger;
        }

        private Action<Exception, string, string, string> Logger { get; }

        private Func<IEnumerable<HangfireOrganisation>> OrganisationProvider { get; }

        public void Run(OrganisationTaskRequest taskRequest)
        {
            try
            {
                foreach (var org in OrganisationProvider())
                {
                    // This catch lets the loop go on after one organisation fails, logging that
                    // organisation's subdomain with the request's failure message.
                    try
                    {
                        taskRequest.Task(org);
                    }
                    catch (Exception e)
                    {
                        this.Logger(e, org.Subdomain, taskRequest.TaskType, taskRequest.TaskFailureMessage);
                    }
                }
            }
            catch (Exception e)
            {
                // Reached when calling the provider or enumerating its result throws, so no
                // subdomain is known and null is passed.
                this.Logger(e, null, taskRequest.TaskType, "Exception getting organisations.");
            }
        }
    }
}
