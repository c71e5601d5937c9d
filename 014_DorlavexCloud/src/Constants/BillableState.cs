namespace Dorlavex.Cloud.Constants
{
    /// <summary>
    /// Filter on an organisation's IsBillable flag: not set, true or false.
    /// </summary>
    public enum BillableState
    {
        Unset,
        Billable,
        NonBillable
    }
}
