using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Models.Master;
using Shared;
using Shared.Images;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Mvc;

namespace Dorlavex.Controllers
{
    /// <summary>
    /// The profile picture actions take a GlobalIdentifier, which LookupUserId and the injected
    /// lookup turn into an internal user ID. Dashboards and ResetProfilePicture work through the
    /// signed-in user from master.User.
    /// </summary>
    public class UserController : BaseController
    {
        public UserController(
            IGlobalIdentifierLookup globalIdentifierLookup,
            IUserContext userContext)
        {
            GlobalIdentifierLookup = globalIdentifierLookup;
            UserContext = userContext;
        }

        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }
        private IUserContext UserContext { get; }

        [HttpGet]
        public JsonResult Dashboards()
        {
            try
            {
                var user = master.User;
                var dashboards = (from d in user.AllDashboards.OrderBy(d => d.Name)
                                  let lines = (from l in d.Lines.OrderBy(l => l.Position)
                                               let name = string.IsNullOrEmpty(l.Name) ? $"{Dorlavex.MultiLingual.LanguageResources.Language.Line} {l.Position}" : l.Name
                                               select new { id = l.ID, name, hidden = (l.Widgets.Count == 1 && l.Widgets.First().Type == "Nested")}).ToList()
                                  select new { id = d.ID, name = d.Name, isEditable = d.IsEditable(user), lines }).ToList();

                return Json(dashboards, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Any failure while building the list is returned through ExceptionResult instead
                // of being thrown.
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// The picture is cached on the client for int.MaxValue seconds and varies by every
        /// parameter, so a browser keeps reusing a given user's response.
        /// </summary>
        [HttpGet]
        [OutputCache(Location = System.Web.UI.OutputCacheLocation.Client, Duration = int.MaxValue, VaryByParam = "*")]
        public ActionResult ProfilePicture(GlobalIdentifier userID)
        {
            var userIdObj = LookupUserId(userID, GlobalIdentifierLookup);
            // The user record is loaded first because its Name is needed for the initials
            // fallback.
            var userServices = UserContext.WithoutAuth_GetByID(userIdObj.Value);
            var data = Dorlavex.Models.Master.User.LoadProfilePicture(userIdObj);
            // A stored picture is served as PNG. Without one, an SVG of the user's initials is
            // generated from the name.
            if (data != null)
                return File(data, "image/png", $"{userID}.png");
            else
            {
                data = GenerateUserInitialsImage.AsSvg(userServices.Name);
                return File(data, "image/svg+xml", $"{userID}.svg");
            }
        }

        [HttpPut]
        public JsonResult ProfilePicture(GlobalIdentifier userID, string base64EncodedImage)
        {
            var user = master.User;
            // The data URL is split with a regex: for "data:image/png;base64,AAAA", the data group
            // is "AAAA".
            var span = Regex.Match(base64EncodedImage, @"data:image/(?<type>.+?),(?<data>.+)");
            var encodedPicture = span.Groups["data"].Value;
            // Convert.FromBase64String throws FormatException if the captured text is not valid
            // base64.
            var image = Convert.FromBase64String(encodedPicture);
            // The picture is saved on master.User, the signed-in user.
            var success = user.SaveProfilePicture(image);
            return Json(new { success = success });
        }

        [HttpGet]
        [OutputCache(Location = System.Web.UI.OutputCacheLocation.Client, Duration = int.MaxValue, VaryByParam = "*")]
        public ActionResult ProfilePictureByName(string userName)
        {
            // Reads the picture through the AppContext of the current HTTP context rather than
            // through the injected services.
            var (contentType, data) = AppContext.GetOrCreateFromCurrentHttpContext().Master.Users.GetProfilePicture(userName);
            // Any content type containing "png" gets a .png name; every other type gets .svg.
            var fileExtension = contentType.Contains("png") ? "png" : "svg";
            return File(data, contentType, $"{userName}.{fileExtension}");
        }


        [HttpGet]
        public JsonResult ResetProfilePicture(GlobalIdentifier userID)
        {
            var userId = LookupUserId(userID, GlobalIdentifierLookup);
            var user = master.Users.Find(userId.Value);
            // Only the signed-in user's own picture can be reset. For anyone else the action
            // returns success false and changes nothing.
            if (user.ID != master.User.ID)
                return Json(new { success = false }, JsonRequestBehavior.AllowGet);
            // Null is passed as the image to SaveProfilePicture to clear the stored picture.
            var success = user.SaveProfilePicture(null);
            return Json(new { success = success }, JsonRequestBehavior.AllowGet);
        }
    }
}
