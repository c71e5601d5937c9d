/*
 * Builds page view models for one application context and a sign-in state fixed at construction.
 * Most creation methods construct a StandardViewModel or its Razor variant, then ApplyPermissions
 * adds user-dependent data. The embedded variants apply embed attributes on top of an
 * already-permissioned model. The external error model skips permissions entirely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Dorlavex.ViewModels
{
    public class StandardViewModelFactory
    {
        private AppContext appContext;
        private bool isUserSignedIn;

        public StandardViewModelFactory(AppContext appContext, bool isUserSignedIn)
        {
            this.appContext = appContext;
            this.isUserSignedIn = isUserSignedIn;
        }

        /// <summary>
        /// Default bundles are always requested here; the optional flag only adds a body class.
        /// </summary>
        public StandardViewModel CreateDefaultBundleViewModelWithPermissions(string pageTitle, bool isBodyVerticalFlexFill = false)
        {
            var viewModel = new StandardViewModel(appContext, true, isUserSignedIn);
            ApplyPermissions(viewModel);

            viewModel.PageTitle = pageTitle;

            if (isBodyVerticalFlexFill)
            {
                viewModel.BodyClasses.Add("flex-fill-with-controls");
            }

            return viewModel;
        }

        public StandardViewModel CreateEmbeddedViewModel(string pageTitle)
        {
            // Building the default model first means permissions are applied before the embed
            // attributes.
            var viewModel = CreateDefaultBundleViewModelWithPermissions(pageTitle, false);
            ApplyEmbedAttributes(viewModel);

            return viewModel;
        }

        public StandardViewModelForRazorView CreateEmbeddedViewModelForRazorView(object viewSpecificModel, string razorViewName, string razorDialogPartialName = null)
        {
            var viewModel = CreateStandardViewModelForRazorView(viewSpecificModel, razorViewName, razorDialogPartialName);
            ApplyEmbedAttributes(viewModel);

            return viewModel;
        }

        public StandardViewModelForRazorView CreateStandardExternalErrorViewModel()
        {
            // isUserSignedIn fills the withDefaultBundles slot, so signed-in users get the default
            // bundles while anonymous users get only the three bundles added below.
            var viewModel = new StandardViewModelForRazorView(null, "_ExternalError", appContext, isUserSignedIn, isUserSignedIn);

            if (!isUserSignedIn)
            {
                viewModel.StylesheetBundleNames.Add("bootstrap");
                viewModel.StylesheetBundleNames.Add("dorlavex-js");
                viewModel.StylesheetBundleNames.Add("dorlavex-ui");
            }

            viewModel.IsError = true;
            viewModel.BodyClasses.Add("error-body");

            return viewModel;
        }

        public StandardViewModelForRazorView CreateStandardViewModelForRazorView(object viewSpecificModel, string razorViewName, string razorDialogPartialName = null)
        {
            var viewModel = new StandardViewModelForRazorView(viewSpecificModel, razorViewName, razorDialogPartialName, appContext, true, isUserSignedIn);
            ApplyPermissions(viewModel);

            return viewModel;
        }

        private void ApplyEmbedAttributes(StandardViewModel viewModel)
        {
            // The logo appears only for anonymous users, and the layout gets "embedded" plus
            // either "internal" or "external".
            viewModel.IncludeLogo = !isUserSignedIn;
            viewModel.StylesheetBundleNames.Add("embedded-layout");
            viewModel.LayoutClasses.AddRange(new[] { "embedded", (isUserSignedIn ? "internal" : "external") });
        }

        private void ApplyPermissions(BaseStandardViewModel baseStandardViewModel)
        {
            // Anonymous user
            if (!isUserSignedIn)
            {
                // For anonymous users, only the CountSumAverage setting is copied from the profile
                // of the query-as user, and only when that user has a profile.
                if (appContext.Master.User.QueryAsUser.ProfileID.HasValue)
                {
                    var allSettingForUser = appContext.Master.ProfileSettings.GetAllForUser(appContext.Master.User.QueryAsUser, true);
                    var setting = allSettingForUser.FirstOrDefault(p => p.Key == "CountSumAverage");
                    // FirstOrDefault returns a default pair (null key, false) when nothing
                    // matches, so comparing against that default detects a missing setting.
                    if (!setting.Equals(default(KeyValuePair<string, bool>)))
                    {
                        baseStandardViewModel.AddCurrentUserProfileSettingOverride(setting);
                    }
                }
            }

            // Signed In User
            if (isUserSignedIn)
            {
                baseStandardViewModel.SetCurrentUserAccessibleDatabases(appContext.Master.Users.GetUserAccessibleDatabases(appContext.Master.User.ID));

                // Accessible users can only be set on a StandardViewModel; any other
                // BaseStandardViewModel receives just the accessible databases.
                var standardViewModel = baseStandardViewModel as StandardViewModel;
                if (standardViewModel != null)
                {
                    standardViewModel.SetAccessibleUsers(appContext.Master.Users.WithoutAuth_GetAll(), appContext.GlobalIdentifierLookup);
                }
            }
        }
    }
}
