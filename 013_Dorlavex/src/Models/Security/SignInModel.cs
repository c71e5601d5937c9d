using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace Dorlavex.Models.Security
{
    /// <summary>
    /// The sign-in form as posted. [AllowHtml] lets the password hold characters that MVC request
    /// validation would otherwise reject.
    /// </summary>
    public class SignInModel
    {
        // An empty name stays empty, so SignIn's Username.From answers the name's own message.
        [DisplayFormat(ConvertEmptyStringToNull = false)]
        public string Username { get; set; }
        [AllowHtml]
        public string Password { get; set; }
        public string ReturnUrl { get; set; }
        public string Language { get; set; }
        public string Timezone { get; set; }
        public bool? Remember { get; set; }

        /// <summary>
        /// The person acting behind the sign-in (for example a console operator signing in as the
        /// shared "Dorlavex" user); null when the form carries none.
        /// </summary>
        public SignedPrincipal Principal { get; set; }

        public void Deconstruct(out string username, out string password, out string returnUrl, out string language, out string timezone, out bool? remember, out SignedPrincipal principal)
        {
            username = Username;
            password = Password;
            returnUrl = ReturnUrl;
            language = Language;
            timezone = Timezone;
            remember = Remember;
            principal = Principal;
        }
    }
}
