/*
 * Renders the administration page for one profile, or for a new profile when no id is given, as a
 * standard view with page-specific scripts, styles and body classes.
 */
using System;
using Dorlavex.Controllers;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Contexts;
using Dorlavex.Models.Master;
using Dorlavex.ViewModels;
using System.Web.Mvc;
using Dorlavex.Controllers.API;
using Shared;

namespace Dorlavex.Areas.Administration.Controllers
{
    public class ProfileController : Base2Controller
    {
        private IProfileSettingContext ProfileSettings { get; }
        private IUserAuthoriser UserAuthoriser { get; }

        public ProfileController(
            IProfileSettingContext profileSettings,
            IUserAuthoriser userAuthoriser)
        {
            ProfileSettings = profileSettings;
            UserAuthoriser = userAuthoriser;
        }
        
        [HttpGet]
        public ActionResult Index(int? id)
        {
            var model = new StandardViewModel(AppContext);

            if (id != null)
            {
                // With an id, the profile and its settings are converted to API form and passed to
                // the page under profileAndSettings, and the profile's name becomes the title.
                var profile = AppContext.Master.Profiles.GetByID(id.Value);
                var apiProfile = ProfilesController.ContextToApi(ProfileSettings, profile, true);

                model.PageTitle = profile.Name;
                model.KeyValues.Add("profileAndSettings", apiProfile);
            }
            else
            {
                model.PageTitle = Dorlavex.MultiLingual.LanguageResources.Language.NewProfile;
            }
            // The user authoriser's restricted profile settings are added in both cases, so the
            // page gets them for new and existing profiles alike.
            model.KeyValues.Add("restrictedProfileSettings", UserAuthoriser.GetRestrictedProfileSettings());

            model.ScriptBundleNames.Add("views-administration-profile-index");
            model.ScriptBundleNames.Add("administration-home-profiles-js2");
            model.StylesheetBundleNames.Add("shared-profileSettings");
            model.BodyClasses.Add("loading-overlay");
            model.BodyClasses.Add("js-tab-page");

            return View(STANDARD_VIEW_NAME, model);
        }
    }
}
