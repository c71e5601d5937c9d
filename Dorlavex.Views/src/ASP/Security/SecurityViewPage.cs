/*
 * Base class whose helpers write the shared sign-in panel. A page must call WritePanelStart first,
 * which sets the layout, opens two divs, and writes the message and every model-state error. It
 * then writes its own content, using WriteInput and WriteLink as needed. WritePanelEnd must close
 * the panel, since it closes both divs and adds the footer; leaving it out leaves the divs open.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;
    using Dorlavex.Extensions;

    /// <summary>
    /// The base (Razor's @inherits) of the Security pages, laid out by _Splash: the panel with the sign-in logo, the
    /// page's heading, the trial's message (ViewBag.Message, from IsConnectedAndPopulateViewBag) and the errors of the
    /// model state, and the footer.
    /// </summary>
    public abstract class SecurityViewPage<TModel> : System.Web.Mvc.WebViewPage<TModel>
    {
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }

        protected void WritePanelStart(string heading)
        {
            // Setting Layout here gives every page that opens a panel the _Splash layout. The
            // layout is applied after Execute, so setting it mid-render still takes effect.
            Layout = "~/Views/Shared/_Splash.cshtml";
WriteLiteral("<div class=\"main\" id=\"signIn\">\r\n    <div class=\"main-content\">\r\n        <img src=\"");
Write(Url.Images().SignInLogo());
WriteLiteral("\" id=\"imgDorlavexBrand\" />\r\n        <h3>");
Write(heading);
WriteLiteral("</h3>\r\n");
            // A null or blank message writes nothing.
            if (!string.IsNullOrWhiteSpace(ViewBag.Message))
            {
WriteLiteral("        <p class=\"alert alert-warning\">");
Write(ViewBag.Message);
WriteLiteral("</p>\r\n");
            }
            // Errors from every model-state entry are written, whatever their key, in entry order.
            // Errors with a blank message, such as those made from an exception alone, are
            // skipped.
            foreach (var state in ViewData.ModelState.Values)
            {
                foreach (var error in state.Errors)
                {
                    if (!string.IsNullOrWhiteSpace(error.ErrorMessage))
                    {
WriteLiteral("        <p class=\"alert alert-danger\">");
Write(error.ErrorMessage);
WriteLiteral("</p>\r\n");
                    }
                }
            }
        }

        protected void WriteLink(string text, string href)
        {
WriteLiteral("        <p><a href=\"");
Write(href);
WriteLiteral("\">");
Write(text);
WriteLiteral("</a></p>\r\n");
        }

        /// <summary>
        /// name serves as both name and id, so two inputs with the same name would repeat an id. A
        /// null value writes an empty value attribute, and every part is encoded by Write.
        /// </summary>
        protected void WriteInput(string type, string name, string placeholder, string value = null)
        {
WriteLiteral("            <div class=\"form-group\"><input class=\"form-control\" type=\"");
Write(type);
WriteLiteral("\" name=\"");
Write(name);
WriteLiteral("\" id=\"");
Write(name);
WriteLiteral("\" placeholder=\"");
Write(placeholder);
WriteLiteral("\" value=\"");
Write(value);
WriteLiteral("\" /></div>\r\n");
        }

        protected void WritePanelEnd()
        {
WriteLiteral("    </div>\r\n</div>\r\n<div class=\"footer\">\r\n    ");
Write(Html.Partial("_FooterContent"));
WriteLiteral("\r\n</div>\r\n");
        }
    }
}
#pragma warning restore 1591
