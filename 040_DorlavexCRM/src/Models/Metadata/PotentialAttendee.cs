/*
 * Candidate attendee whose string ID is prefixed according to its type when the object is
 * constructed.
 */
namespace Dorlavex.CRM.Models.Metadata
{
    public class PotentialAttendee
    {
        public PotentialAttendee(string id, string name, string type)
        {
            Type = type;

            Name = name;

            // The test is ordinal and case-sensitive: ("42", "Ann", "User") gives ID "U42", while
            // any other type, even "user" or null, gives "C42". A null id throws.
            if (type == "User")
            {
                ID = "U" + id.ToString();
            }
            else
            {
                ID = "C" + id.ToString();
            }
        }

        public string ID { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }
    }
}
