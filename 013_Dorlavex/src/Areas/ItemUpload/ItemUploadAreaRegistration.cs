/*
 * Registers the ItemUpload area's one route, where the action defaults to Index and id is
 * optional, so ItemUpload/UserUpload reaches UserUploadController.Index.
 */
using System.Web.Mvc;

namespace Dorlavex.Areas.ItemUpload
{
    public class ItemUploadAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "ItemUpload";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "ItemUpload_default",
                "ItemUpload/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
