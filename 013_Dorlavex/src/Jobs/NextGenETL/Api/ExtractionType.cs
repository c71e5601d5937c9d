/*
 * Distinguishes the two NextGen extraction kinds: C2M and designer build.
 */
namespace Dorlavex.Jobs.NextGenETL.Api
{
    public enum ExtractionType
    {
        C2M,
        DESIGNER_BUILD
    }
}
