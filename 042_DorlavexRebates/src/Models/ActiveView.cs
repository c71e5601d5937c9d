namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Which projects a list shows: only active ones, only inactive ones, or all.
    /// </summary>
    public enum ActiveView
    {
        All = 0,
        Active = 1,
        Inactive = 2
    }
}
