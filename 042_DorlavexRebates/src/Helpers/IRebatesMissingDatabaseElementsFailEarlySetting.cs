namespace Dorlavex.Rebates.Helpers
{
    /// <summary>
    /// Whether a calculation stops at the first rule whose mapped database elements are missing.
    /// </summary>
    public interface IRebatesMissingDatabaseElementsFailEarlySetting
    {
        bool TypedValue { get; }
    }
}
