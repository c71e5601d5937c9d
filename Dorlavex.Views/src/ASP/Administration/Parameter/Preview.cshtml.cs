#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex;
    using Dorlavex.Models.Master;
    using AppContext = Dorlavex.AppContext;

    /// <summary>
    /// The preview of an export parameter (ParameterController.Preview, the posted Parameter; ViewBag Master and
    /// AppContext): the parameter's form row as UI.Parameter writes it. A preview has no query, so a property lookup
    /// lists no properties.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Administration/Views/Parameter/Preview.cshtml")]
    public class _Page_Areas_Administration_Views_Parameter_Preview_cshtml : System.Web.Mvc.WebViewPage<Parameter>
    {
        public _Page_Areas_Administration_Views_Parameter_Preview_cshtml()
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
Write(UI.Parameter(Model, (DorlavexMaster)ViewBag.Master, (AppContext)ViewBag.AppContext, new List<string>()));
WriteLiteral("\r\n");
        }
    }
}
#pragma warning restore 1591
