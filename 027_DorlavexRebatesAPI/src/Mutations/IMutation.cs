namespace Dorlavex.Rebates.API.Mutations
{
    /// <summary>
    /// A top-level mutation that adds its own field to the root mutation type.
    /// </summary>
    public interface IMutation
    {
        void AddAsField(RebatesMutations rebatesMutations);
    }
}
