namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [Activity_Type] lookup table (Task, Meeting, Phone Log...).
    /// </summary>
    public class EFActivity_Type
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
    }
}
