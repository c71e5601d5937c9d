/*
 * Whether dimensions and measures are referred to by name or by global ID.
 */
namespace Dorlavex.Models.BFP
{
    public enum DimensionAndMeasureFormat
    {
        Name,
        GlobalId
    }
}
