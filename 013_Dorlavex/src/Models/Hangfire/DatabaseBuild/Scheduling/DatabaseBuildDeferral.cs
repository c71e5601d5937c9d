/*
 * Holds one calculated build start: which database, in which subdomain, and when to enqueue it.
 */
using System;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public class DatabaseBuildDeferral
    {
        public int DatabaseId { get; set; }
        public DateTimeOffset EnqueueAt { get; set; }
        public string Subdomain { get; set; }
    }
}
