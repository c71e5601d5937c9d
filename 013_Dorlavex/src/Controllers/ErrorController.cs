/*
 * Renders an error page from values placed in route data: exception, message, log id and status
 * code. A positive integer status code becomes the response status. The view model is built from
 * the current app context, or without one if that fails. Error details, assembly version and an
 * administrator flag go into the model's key values.
 */
using System;
using System.Reflection;
using System.Web.Mvc;
using Dorlavex.ViewModels;
using Shared.Extensions;

namespace Dorlavex.Controllers
{
    internal class ErrorController : Controller
    {
        public ActionResult Index()
        {
            var exception = RouteData.Values["exception"] as Exception;
            var message = RouteData.Values["message"];
            // Null when "logID" is absent. Any non-int value makes this cast throw.
            var logId = (int?)RouteData.Values["logID"];
            var version = Assembly.GetExecutingAssembly()?.GetName().Version.ToString();
            // Empty when route data holds no exception.
            var stackTrace = exception?.StackTrace ?? "";

            var isAdministrator = false;
            var statusCode = RouteData.Values["statusCode"];

            // The type check guards the cast. Zero or negative codes leave the response status
            // unchanged.
            if (statusCode is int && (int)statusCode > 0)
                Response.StatusCode = (int)statusCode;

            StandardViewModel viewModel;
            try
            {
                var appContext = AppContext.GetOrCreateFromCurrentHttpContext();
                isAdministrator = appContext.Master.User.IsAdministrator;
                viewModel = new StandardViewModel(appContext, true, true,false)
                {
                    PageTitle = Dorlavex.MultiLingual.LanguageResources.Language.Error
                };
            }
            catch (Exception ex)
            {
                // The failure is logged and the page still renders, with no context and as a
                // non-administrator.
                ex.Log();
                isAdministrator = false;
                viewModel = new StandardViewModel(null, true, false,false)
                {
                    PageTitle = Dorlavex.MultiLingual.LanguageResources.Language.Error
                };
            }
            viewModel.KeyValues.Add("message", message);
            viewModel.KeyValues.Add("logID", logId);
            viewModel.KeyValues.Add("stackTrace", stackTrace);
            viewModel.KeyValues.Add("clientVersion", version);
            viewModel.KeyValues.Add("isAdministrator", isAdministrator);
            viewModel.ExternalViewLogoUrlOverride = "~/";
            viewModel.ScriptBundleNames.Add("views-error-index");
            return View("StandardView", viewModel);
        }
    }
}
