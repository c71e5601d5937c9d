/*
 * Carries current, new and confirmation password strings; AllowHtml exempts each from MVC request
 * validation, so markup characters are accepted.
 */
using System.Web;
using System.Web.Mvc;

namespace Dorlavex.Models.Security
{
    public class ChangePasswordModel
    {
        [AllowHtml]
        public string CurrentPassword { get; set; }
        [AllowHtml]
        public string NewPassword { get; set; }
        [AllowHtml]
        public string ConfirmPassword { get; set; }
    }
}
