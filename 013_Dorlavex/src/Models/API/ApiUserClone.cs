/*
 * Input for cloning a user. Name and Username are required, and a Username over 255 characters
 * fails with "MAX_LENGTH:255". Email and Password may be omitted.
 */
using Dorlavex.Master.Models.Users;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Dorlavex.Models.API
{
    public class ApiUserClone
    {
        public string Email { get; set; }

        public bool IsLDAPAuthenticated { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Name { get; set; }

        [
           Required(ErrorMessage = "REQUIRED_PROPERTY"),
           StringLength(255, ErrorMessage = "MAX_LENGTH:{1}")
        ]
        public string Username { get; set; }

        public string Password { get; set; }

        public bool ForcePasswordChange { get; set; }
    }
}
