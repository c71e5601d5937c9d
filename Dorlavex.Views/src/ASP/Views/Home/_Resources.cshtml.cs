#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.MultiLingual.LanguageResources;
    using Newtonsoft.Json;

    /// <summary>
    /// The language strings of the request's culture as a script (HomeController.Resources and LangResources, loaded by
    /// a script tag): a frozen global _RESOURCES, name to text, in the form HomeController.ConstantsJS gives _CONSTANTS.
    /// Served as JavaScript: the site sends X-Content-Type-Options nosniff, so a script served as HTML would not run.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Home/_Resources.cshtml")]
    public class _Page_Views_Home__Resources_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Views_Home__Resources_cshtml()
        {
        }
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        public override void Execute()
        {
    // A script is never laid out, whichever way it is rendered.
    Layout = null;
    Response.ContentType = "application/javascript";

WriteLiteral("var _RESOURCES=");
Write(Html.Raw(JsonConvert.SerializeObject(Language.AsDictionary())));
WriteLiteral("; Object.freeze(_RESOURCES);");
        }
    }
}
#pragma warning restore 1591
