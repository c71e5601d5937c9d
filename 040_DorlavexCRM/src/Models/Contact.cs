/*
 * Extends Lead, and through it BaseContact, with an account ID and a primary flag.
 */
namespace Dorlavex.CRM.Models
{
    public class Contact : Lead
    {
        public int AccountID { get; set; }

        public bool IsPrimary { get; set; }
    }
}
