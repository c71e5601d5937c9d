namespace Dorlavex.Rebates.Entities
{
    /// <summary>
    /// A colour coding row of a rebate setup.
    /// </summary>
    public class RBTColorCoding
    {
        public int ID { get; set; }
        public int SetupID { get; set; }
        public virtual RBTSetup RBTSetup { get; set; }
    }
}
