/*
 * Carries the database, job queue and subdomain for a cube-to-models cancel request, with Verb
 * fixed to the cancel verb.
 */
namespace Dorlavex.Jobs.NextGenETL
{
    public class CancelParameters : CubeToModelsParameters
    {
        public CancelParameters() : base(CubeToModelsParameters.CANCEL)
        {

        }

        public int DatabaseId { get; set; }

        public string JobQueue { get; set; }

        public string Subdomain { get; set; }
    }
}
