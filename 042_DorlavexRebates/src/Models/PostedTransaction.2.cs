namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Refers to a posted transaction by MasterDetailID alone.
    /// </summary>
    public class PostedTransaction
    {
        public int MasterDetailID { get; set; }
    }
}
