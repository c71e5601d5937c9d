/*
 * Carries the settings for a cube-to-models build request: target database, design version, job
 * definition and queue, and the organisation, with Verb fixed to the build verb.
 */
using System;

namespace Dorlavex.Jobs.NextGenETL
{
    public class BuildParameters: CubeToModelsParameters
    {
        public BuildParameters(): base(CubeToModelsParameters.BUILD)
        {

        }

        public string DatabaseHost { get; set; }

        public int DatabaseId { get; set; }

        public string DatabaseName { get; set; }

        public int DesignVersion { get; set; }

        public string JobDefinition { get; set; }

        public string JobQueue { get; set; }

        public string Subdomain { get; set; }

        public Guid OrganisationId { get; set; }
    }
}
