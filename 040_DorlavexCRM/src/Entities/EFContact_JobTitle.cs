namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [Contact_JobTitle] lookup table of job titles.
    /// </summary>
    public class EFContact_JobTitle
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
