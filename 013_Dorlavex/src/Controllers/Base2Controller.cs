/*
 * Extends BaseController with helpers for views and external access: a signed-in flag callers can
 * override, a view-model factory built from AppContext and that flag, an error view model whose
 * message travels through ViewBag, a check of an entity against referer values in the request's
 * items, and a language cookie taken from the current user's language.
 */
using System;
using System.Web.Mvc;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ViewModels;
using Shared.Extensions;

namespace Dorlavex.Controllers
{
    public class Base2Controller : BaseController
    {
        protected const string EMBEDDED_VIEW_NAME = "EmbeddedView";
        protected const string STANDARD_VIEW_NAME = "StandardView";

        public bool IsUserSignedIn
        {
            get
            {
                // Without an override, a user counts as signed in only when authenticated by a
                // scheme not named "Anonymous"; once the setter has run, its value wins.
                if (!isUserSignedInOverride.HasValue)
                {
                    return User.Identity.IsAuthenticated && User.Identity.AuthenticationType != "Anonymous";
                }
                return isUserSignedInOverride.Value;
            }
            set => isUserSignedInOverride = value;
        }

        private bool? isUserSignedInOverride { get; set; } = null;

        public StandardViewModelFactory CreateStandardViewModelFactory()
        {
            return new StandardViewModelFactory(AppContext, IsUserSignedIn);
        }

        protected StandardViewModel CreateStandardExternalErrorViewModel(string errorMessage)
        {
            // A null, empty or whitespace message falls back to the localized Language.Error text.
            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                ViewBag.ErrorMessage = Language.Error;
            }
            else
            {
                ViewBag.ErrorMessage = errorMessage;
            }
            return CreateStandardViewModelFactory().CreateStandardExternalErrorViewModel();
        }

        protected bool IsExternalAccessAllowed(IExternalAccessible entity, string entityType)
        {
            if (entity.ExternalID == null)
            {
                return false;
            }

            // ExternalID is lower-cased before an exact comparison, so "AbC" matches a stored
            // "abc" but not "AbC"; a missing item reads as null and fails.
            if (entity.ExternalID.ToLower() != HttpContext.Items["RefererExternalID"] as string)
            {
                return false;
            }

            if (entityType != HttpContext.Items["RefererEntity"] as string)
            {
                return false;
            }

            return true;
        }

        protected void SetLanguageCookieAndThreadCulture()
        {
            SetLanguageCookieAndThreadCulture(AppContext.Master.User.Language);
        }
    }
}
