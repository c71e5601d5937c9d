/*
 * Keeps an anonymous GET endpoint that ignores its credential and database arguments and always
 * returns a fixed unsupported-operation error string.
 */
using System.Web;
using System.Web.Mvc;
using Dorlavex.FS;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Controllers
{
    public class AlertController : BaseController
    {
        [AllowAnonymous]
        [HttpGet]
        public string Run(string username, string password, string database)
        {
            return "Error: Running alert cache from Vacuum is no longer supported.";
        }
    }
}
