namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [Activity_Status] lookup table.
    /// </summary>
    public class EFActivity_Status
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsDefault { get; set; }
        public bool IsResolved { get; set; }
    }
}
