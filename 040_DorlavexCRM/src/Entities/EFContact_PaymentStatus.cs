namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [Contact_PaymentStatus] lookup table of payment statuses.
    /// </summary>
    public class EFContact_PaymentStatus
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
