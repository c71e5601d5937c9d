/*
 * An MVC exception filter that replaces an unhandled error with the shared StandardView page
 * showing a localized message.
 */
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ViewModels;
using System;
using System.Web.Mvc;

namespace Dorlavex.Controllers
{
    public class ExternalViewErrorHandler : FilterAttribute, IExceptionFilter
    {
        private const string STANDARD_VIEW_NAME = "StandardView";

        public string ErrorMessageResourceName { get; set; }

        public void OnException(ExceptionContext filterContext)
        {
            // Does nothing if another filter already handled the exception or custom errors are
            // off, leaving the default error behaviour.
            if (filterContext.ExceptionHandled || !filterContext.HttpContext.IsCustomErrorEnabled)
            {
                return;
            }

            string errorMessage = null;
            if (!string.IsNullOrWhiteSpace(ErrorMessageResourceName))
            {
                try
                {
                    // A failed resource lookup is ignored so the handler itself never throws while
                    // reporting an error.
                    errorMessage = Language.GetValueOrDefault(ErrorMessageResourceName);
                }
                catch (Exception) { /*do nothing*/ }
            }

            // Falls back to the generic error text when no resource name is set, the lookup
            // failed, or it returned null.
            errorMessage ??= Language.Error;

            var viewData = new ViewDataDictionary(filterContext.Controller.ViewData);
            ViewResult viewResult = new ViewResult
            {
                ViewName = STANDARD_VIEW_NAME,
                ViewData = viewData
            };

            viewResult.ViewBag.ErrorMessage = errorMessage;
            StandardViewModelFactory viewModelFactory;
            // Only a Base2Controller can supply the app context and sign-in state; any other
            // controller gets a model built with no context and treated as signed out.
            if (filterContext.Controller is Base2Controller nearestController)
            {
                viewModelFactory = new StandardViewModelFactory(nearestController.AppContext, nearestController.IsUserSignedIn);
            }
            else
            {
                viewModelFactory = new StandardViewModelFactory(null, false);
            }

            viewData.Model = viewModelFactory.CreateStandardExternalErrorViewModel(); ;
            // Marking the exception handled and setting Result makes MVC render this view instead
            // of propagating the error.
            filterContext.ExceptionHandled = true;
            filterContext.Result = viewResult;
        }
    }
}
