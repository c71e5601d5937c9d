namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [Contact_ContactMethod] lookup table of ways to reach a contact.
    /// </summary>
    public class EFContact_ContactMethod
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
