namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// A code within a dimension that includes or excludes transactions from a rebate.
    /// </summary>
    public interface IRebateRestriction
    {
        string BasedOnCode { get; set; }
        string BasedOnDimension { get; set; }
        int ID { get; set; }
        int RebateID { get; set; }
    }
}
