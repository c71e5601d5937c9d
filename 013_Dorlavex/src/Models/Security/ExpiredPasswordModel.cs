using System.Web.Mvc;

namespace Dorlavex.Models.Security
{
    /// <summary>
    /// The expired-password form: the token issued at sign-in, the user's current password and the
    /// new one twice.
    /// </summary>
    public class ExpiredPasswordModel
    {
        public string Username { get; set; }
        [AllowHtml]
        public string CurrentPassword { get; set; }
        [AllowHtml]
        public string NewPassword { get; set; }
        [AllowHtml]
        public string ConfirmPassword { get; set; }
        public string Token { get; set; }
    }
}
