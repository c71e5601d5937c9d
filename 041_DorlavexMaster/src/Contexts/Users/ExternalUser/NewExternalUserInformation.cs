/*
 * Response data for a newly created external user: its ID, serialised as a global identifier, and
 * its invite token.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.Master.Contexts.Users.ExternalUser
{
    public class NewExternalUserInformation
    {
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int ID { get; set; }

        public string InviteToken { get; set; }
    }
}
