/*
 * Sign-in form model in which the username and password are required, the password is shown as a
 * password field, and Remember carries the stay-signed-in choice.
 */
using System.ComponentModel.DataAnnotations;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Models
{
    public class SignIn
    {
        #region Public Properties

        [Required(ErrorMessage = "Please enter a password.")]
        [DataType(DataType.Password)]
        [Display(Name = "Password:")]
        public string Password { get; set; }

        [Display(Name = "Stay Signed In?")]
        public bool Remember { get; set; }

        [Required(ErrorMessage = "Please enter a username.")]
        [Display(Name = "Username:")]
        public string Username { get; set; }

        #endregion Public Properties
    }
}
