namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [Activity_CallType] lookup table.
    /// </summary>
    public class EFActivity_CallType
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
