/*
 * Username and password pair, both marked Required for data-annotation validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.SharedModels.CustomActions
{
    public class BasicAuthentication
    {
        [Required]
        public string Password { get; set; }

        [Required]
        public string Username { get; set; }
    }
}
