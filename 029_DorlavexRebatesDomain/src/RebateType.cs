namespace Dorlavex.Rebates
{
    /// <summary>
    /// The kind of a rebate rule; stored as an int in RBTMasterHeader.Type. A child rule takes its
    /// brackets from its parent.
    /// </summary>
    public enum RebateType
    {
        Unknown = 0,
        Payable = 1,
        Receivable = 2,
        Child = 3
    }
}
