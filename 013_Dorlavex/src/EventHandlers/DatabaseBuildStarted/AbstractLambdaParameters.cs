/*
 * Request payload base for the build lambda calls: carries the build, database and organisation
 * IDs, the subdomain, and a verb that each subclass fixes through the protected constructor.
 */
using System;

namespace Dorlavex.EventHandlers.DatabaseBuildStarted
{
    public abstract class AbstractLambdaParameters
    {
        public const string GET_STATUS = "get-status";
        public const string START_BUILD = "start-build";

        public Guid BuildID { get; set; }

        public int DatabaseID { get; set; }

        public Guid OrgID { get; set; }

        public string Subdomain { get; set; }
        public string Verb { get; set; }

        protected AbstractLambdaParameters(string verb)
        {
            Verb = verb;
        }
    }
}
