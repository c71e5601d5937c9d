/*
 * Plain metadata record with an ID, name, type and account number, and no validation or JSON
 * attributes.
 */
namespace Dorlavex.CRM.Models.Metadata
{
    public class ActivityParentContact
    {
        public string AccountNumber { get; set; }

        public int ID { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }
    }
}
