namespace Dorlavex.Rebates.Helpers
{
    /// <summary>
    /// Whether a designer save is blocked while a removed element is still used by rebate mappings.
    /// </summary>
    public interface IRebatesBlockDesignerSaveIfCalculationElementRemovedSetting
    {
        bool TypedValue { get; }
    }
}
