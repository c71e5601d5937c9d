/*
 * Carries the custom period type id whose defined periods Handle resynchronises.
 */
namespace Dorlavex.Models.DefinedPeriods;

public class DefinedPeriodsSynchroniserCommand
{
    public int CustomPeriodType { get; set; }
}
