namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    /// <summary>
    /// Specs for a date target, which add a date format.
    /// </summary>
    public interface IDateTargetSpecs : ISpecs
    {
        /// <summary>Gets the date format when being used as a date target specs.</summary>
        int DateFormat { get; }
    }
}
