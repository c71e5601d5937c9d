namespace Dorlavex.Rebates.Domain.Entities
{
    /// <summary>
    /// The period over which bracket amounts accumulate; stored as a byte in
    /// RBTBracketHeader.BracketPeriodID, where 1 means the calculation period itself (monthly).
    /// </summary>
    public enum BracketPeriodType
    {
        Month = 1,
        Year = 2,
        Quarter = 3
    }
}
