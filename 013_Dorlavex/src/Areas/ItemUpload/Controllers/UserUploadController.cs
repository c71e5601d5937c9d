/*
 * Shows the file upload page to users who hold either the file upload right or the sync
 * administration right, and throws NotAuthorisedException for anyone else. The page gets the
 * user's name and the name of that user's personal upload source as key values.
 */
using Dorlavex.Controllers;
using Dorlavex.MultiLingual;
using Dorlavex.ViewModels;
using Dorlavex.SharedModels;
using System;
using System.Web.Mvc;
using Dorlavex.Identity;
using Shared.Exceptions;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Areas.ItemUpload.Controllers
{
    public class UserUploadController : Base2Controller
    {
        public UserUploadController(
            IAuthorisationRequestor authorisationRequestor
        )
        {
            AuthorisationRequestor = authorisationRequestor;
        }

        private IAuthorisationRequestor AuthorisationRequestor { get; }

        [HttpGet]
        public ActionResult Index()
        {
            //accessible with the file upload right and to Sync Admins
            if (!(AuthorisationRequestor.IsAuthorised("FileUpload_AllowFileUpload") || AuthorisationRequestor.IsAuthorised("Administration_Sync")))
            {
                throw new NotAuthorisedException();
            }

            var viewModel = new StandardViewModel(AppContext, true, true, false);

            viewModel.ScriptBundleNames.Add("views-user-upload-index");
            viewModel.ScriptBundleNames.Add("user-uploads-page-js2");

            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.KeyValues.Add("username", AuthorisationRequestor.Username);
            viewModel.KeyValues.Add("personalSourceName", AppContext.Master.Sources.GetPersonalUserUploadSourceName(UserId.From(AuthorisationRequestor.ID)));

            // Setting PageTitle after View is called still reaches the page, because the view
            // result holds this same view model object and reads it only when the result executes.
            var view = View(STANDARD_VIEW_NAME, viewModel);
            viewModel.PageTitle = LanguageResources.Language.FileUpload;
            return view;
        }
    }
}
