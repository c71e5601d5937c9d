/*
 * Plain owner record. Its ID has no JSON converter, and none of its fields carries a validation
 * attribute.
 */
namespace Dorlavex.CRM.Models
{
    public class CRMOwner
    {
        public string Email { get; set; }

        public string Group { get; set; }

        public int ID { get; set; }

        public string Name { get; set; }

        public string Team { get; set; }

        public string Territory { get; set; }
    }
}
