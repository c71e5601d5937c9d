/*
 * Request parameters for the operation named "c2m-restart", carrying a database ID, a job queue
 * and a subdomain.
 */
using System;

namespace Dorlavex.Jobs.NextGenETL
{
    [Obsolete]
    public class RestartParameters : CubeToModelsParameters
    {
        public RestartParameters() : base("c2m-restart")
        {
        }

        public int DatabaseId { get; set; }
        public string JobQueue { get; set; }
        public string Subdomain { get; set; }
    }
}
