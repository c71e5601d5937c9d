/*
 * Base MVC controller, under the DorlavexAuthorise filter, that sets up request-scoped data
 * access, turns failures into JSON the client reads as errors, and releases request-scoped objects
 * when disposed. Initialize fetches the master store from the HTTP context and prepares a lazily
 * built AppContext. The JSON helpers log exceptions through that master when they can. Dispose
 * later frees the master and CRM objects cached in HttpContext.Items, along with any AppContext
 * that was built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Web.Mvc;
using System.Web.Routing;
using Newtonsoft.Json.Serialization;
using Dorlavex.Identity;
using Dorlavex.Models.CRM;
using Dorlavex.Models.Master;
using Dorlavex.Models.Validators;
using Dorlavex.Security.Filters;
using Shared.Extensions;
using Shared.Web;
using Shared.Web.Cookies;

namespace Dorlavex.Controllers
{
    [DorlavexAuthorise]
    public class BaseController : Controller
    {
        /// <summary>
        /// Set in Initialize and left null if DorlavexMaster.Instance throws.
        /// </summary>
        public DorlavexMaster master;

        public AppContext AppContext
        {
            get => LazyAppContext.Value;
            // The setter swaps in a Lazy that returns the given value, so an assigned AppContext
            // replaces the one Initialize would build from the request.
            set => LazyAppContext = new Lazy<AppContext>(() => value);
        }
        
        private Lazy<AppContext> LazyAppContext { get; set; }
        

        /// <summary>
        /// Returns a result the client interprets as an error.
        /// </summary>
        /// <param name="type">Type to log the exception under</param>
        public JsonResult ExceptionResult(Exception exception, string type = null)
        {
            // Validation failures are not logged and go back as Valid=false with flattened
            // messages; this Json call omits AllowGet, so MVC refuses it on a GET request.
            if (exception is ValidationException ve)
            {
                return Json(new
                {
                    Valid = false,
                    Error = ve.Validator.GetSerializableValidationReport().ToFlatMessages()
                });
            }
            else
            {
                return Json(CreateExceptionResultPayload(exception, type), JsonRequestBehavior.AllowGet);
            }
        }

        [NonAction]
        public JsonResult InvalidResult(string property, string message)
        {
            var obj = new Dictionary<string, object>
            {
                ["Valid"] = false,
                [property] = message
            };
            return Json(obj);
        }

        [NonAction]
        public JsonResult InvalidResult(Dictionary<string, string> propertyMessages)
        {
            var obj = new Dictionary<string, object>
            {
                ["Valid"] = false
            };
            // A key of "Valid" makes Add throw, because that key is already present.
            foreach (var item in propertyMessages)
            {
                obj.Add(item.Key, item.Value);
            }
            return Json(obj);
        }

        protected ExceptionResultPayload CreateExceptionResultPayload(Exception exception, string type = null)
        {
            // These defaults survive when logging fails, a null master included, so an ErrorID of
            // 0 tells the client the error was not recorded.
            int errorID = 0;
            string version = "0";
            try
            {
                errorID = master.LogException(master.User.Username, type, exception);
                version = "24.4.9.2";
            }
            catch (Exception)
            {
                //Could not log it, but it was called from here
                //No services are available at that point, unfortunately, to log the exception that this was called for
            }
            return new ExceptionResultPayload
            {
                ErrorID = errorID,  
                Exception = exception.GetSanitisedMessage(),
                InnerException = exception.InnerException != null ? exception.InnerException.GetSanitisedMessage() : "",
                StackTrace = exception.StackTrace,
                Version = version
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (HttpContext != null)
            {
                // Each cached object is disposed and then removed from Items, so nothing later in
                // the request finds a disposed instance under that key.
                if (HttpContext.Items.Contains("DorlavexMaster"))
                {
                    ((DorlavexMaster)HttpContext.Items["DorlavexMaster"]).Dispose();
                    HttpContext.Items.Remove("DorlavexMaster");
                }

                if (HttpContext.Items.Contains("DorlavexCRM"))
                {
                    ((DorlavexCRM)HttpContext.Items["DorlavexCRM"]).Dispose();
                    HttpContext.Items.Remove("DorlavexCRM");
                }
            }

            // Disposal happens only if something read AppContext, so it never builds one just to
            // discard it.
            if (LazyAppContext?.IsValueCreated == true)
            {
                LazyAppContext.Value?.Dispose();
            }
            
            base.Dispose(disposing);
        }

        protected JsonNetResult ExceptionJsonNetResult(Exception exception, string type = null)
        {
            var result = JsonNetResult.Json(CreateExceptionResultPayload(exception, type), null);
            // Clearing the resolver makes Json.NET use its default contract resolver for this
            // payload.
            result.Settings.ContractResolver = null;
            return result;
        }

        protected override void Initialize(RequestContext requestContext)
        {
            try
            {
                // A failure here is swallowed so the controller still initializes with master left
                // null.
                master =DorlavexMaster.Instance(requestContext.HttpContext);
            }
            catch
            {
            }

            LazyAppContext = new Lazy<AppContext>(() => Dorlavex.AppContext.GetOrCreateFromHttpContext(requestContext.HttpContext));
            
            base.Initialize(requestContext);
        }

        protected void SetLanguageCookieAndThreadCulture(string localeCode)
        {
            // A blank locale expires the language cookie and leaves the thread culture unchanged;
            // otherwise the cookie is set and the thread switches culture.
            if (string.IsNullOrWhiteSpace(localeCode))
            {
                Response.Cookies.Add(LanguageCookie.CreateExpiredLanguageCookie());
            }
            else
            {
                Response.Cookies.Add(LanguageCookie.CreateLanguageCookie(localeCode));
                LanguageHelper.SetCurrentThreadCulture(LanguageHelper.GetImplementedCulture(localeCode));
            }
        }

        protected UserId LookupUserId(GlobalIdentifier userId, IGlobalIdentifierLookup globalIdentifierLookup)
        {
            return UserId
                .From(userId
                    .ToId<UserId>(globalIdentifierLookup, Request.Path, true));
        }

        protected IEnumerable<UserId> LookupUserIds(IEnumerable<GlobalIdentifier> userIds, IGlobalIdentifierLookup globalIdentifierLookup)
        {
            // Null input gives null, not an empty sequence; the Select is deferred, so each UserId
            // is built when enumerated.
            if (userIds == null) return null;
            return userIds
                .ToIds<UserId>(globalIdentifierLookup, Request.Path, true)
                .Select(UserId.From);
        }

        protected class ExceptionResultPayload
        {
            public int ErrorID { get; set; }
            public string Exception { get; set; }
            public string InnerException { get; set; }
            public string StackTrace { get; set; }
            public string Version { get; set; }
        }
    }
}
