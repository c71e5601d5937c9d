/*
 * One per-organisation task: the action to run, plus the type and message logged when it fails.
 */
using System;
using static Dorlavex.Hangfire.JobHelper;

// ReSharper disable once CheckNamespace

namespace Dorlavex.Models.Hangfire
{
    public class OrganisationTaskRequest
    {
        public Action<HangfireOrganisation> Task { get; set; }

        public string TaskFailureMessage { get; set; }

        public string TaskType { get; set; }
    }
}
