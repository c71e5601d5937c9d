/*
 * Body holding a single password. Required rejects null, empty or whitespace-only values.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Models.API
{
    public class ApiUserPassword
    {
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Password { get; set; }
    }
}
