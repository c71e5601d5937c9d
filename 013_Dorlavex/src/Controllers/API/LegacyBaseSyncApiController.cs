/*
 * Extends the legacy base controller with a DorlavexSync taken in Initialize before the base setup
 * runs. Dispose releases the sync object held in HttpContext items before the base releases the
 * master.
 */
using Dorlavex.Models.Sync;
using System.Web;
using System.Web.Http.Controllers;

namespace Dorlavex.Controllers.API
{
    public class LegacyBaseSyncApiController : LegacyBaseApiController
    {
        public DorlavexSync sync;

        protected override void Dispose(bool disposing)
        {
            if (HttpContext.Current.Items.Contains("DorlavexSync"))
                ((DorlavexSync)HttpContext.Current.Items["DorlavexSync"]).Dispose();

            base.Dispose(disposing);
        }

        protected override void Initialize(HttpControllerContext controllerContext)
        {
            sync = DorlavexSync.Instance();

            base.Initialize(controllerContext);
        }
    }
}
