using System.Web.Mvc;

namespace Dorlavex.Models.Security
{
    /// <summary>
    /// The reset-password form: the emailed token and the new password twice.
    /// </summary>
    public class ResetPasswordModel
    {
        public string Token { get; set; }
        [AllowHtml]
        public string NewPassword { get; set; }
        [AllowHtml]
        public string ConfirmPassword { get; set; }
    }
}
