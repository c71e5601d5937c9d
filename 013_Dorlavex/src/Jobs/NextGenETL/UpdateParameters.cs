/*
 * Request parameters for the operation named "c2m-update", which is passed to the base
 * constructor. They carry the target database and host, the design version, the organisation, a
 * time window, a stream and dimension filters.
 */
using Dorlavex.Master.BFP.Models;
using System;
using System.Collections.Generic;

namespace Dorlavex.Jobs.NextGenETL
{
    [Obsolete]
    public class UpdateParameters : CubeToModelsParameters
    {
        public UpdateParameters() : base("c2m-update")
        {
        }

        public int DatabaseId { get; set; }
        public string DatabaseHost { get; set; }
        public string DatabaseName { get; set; }
        public int DesignVersion { get; set; }
        /// <summary>
        /// Start and End are plain DateTime values, and nothing here sets or checks their Kind.
        /// </summary>
        public DateTime End { get; set; }
        public IEnumerable<DimensionFilter> Filters { get; set; }
        public Guid OrganisationId { get; set; }
        public DateTime Start { get; set; }
        public string Stream { get; set; }
        public string Subdomain { get; set; }
    }
}
