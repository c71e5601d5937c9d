/*
 * Returns help text looked up by key in the Help resource, and answers anonymous GET requests as
 * JSON.
 */
using System.Web.Mvc;
using Dorlavex.Content.help;
using Dorlavex.Identity;
using Dorlavex.Security.Filters;

namespace Dorlavex.Controllers
{
    public class HelpController : BaseController
    {
        [HttpGet]
        [DorlavexAuthoriseAnonymous]
        public JsonResult Fetch(string id)
        {
            var text = "";

            // A blank or whitespace ID skips the lookup and returns empty text;
            // ResourceManager.GetString returns null for an unknown key.
            if (!string.IsNullOrWhiteSpace(id))
            {
                text = Help.ResourceManager.GetString(id);
            }

            return Json(
                new
                {
                    ID = id,
                    Text = text
                },
                JsonRequestBehavior.AllowGet
            );
        }
    }
}
