/*
 * Renders the administration page for one database as a single ordered stream of writes in
 * Execute, so the order of calls is the order of the HTML. It first emits a nonce-tagged inline
 * script that sets the database ID and owner names as JavaScript globals. It then emits the query
 * and database-index script bundles, the database stylesheet bundle and page styles. Last come the
 * markup from Dialog.Choose and four modal dialogs (build log, edit, restriction, setting),
 * written without any data filled in. Values come from the Database model, ViewBag and the current
 * request.
 */
namespace ASP
{
    using System.Web.Mvc;
    using System.Web.Mvc.Html;
    using System.Web;
    using Shared.Web.Extensions;
    using Newtonsoft.Json;
    using Dorlavex.Database.Metadata;
    using Dorlavex.Extensions;
    using Dorlavex.Models.Master;
    using Dorlavex.MultiLingual.LanguageResources;
    using Dorlavex.Query;
    using System;
    using System.Linq;
    
    /// <summary>
    /// Typed on Dorlavex.Models.Master.Database, so Model is the database whose page is shown and
    /// whose ID and Owners feed the inline script.
    /// </summary>
    public class _Page_Areas_Administration_Views_Database_Index_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.Models.Master.Database>
    {
        public _Page_Areas_Administration_Views_Database_Index_cshtml()
        {
        }
        protected global_asax ApplicationInstance
        {
            get
            {
                // A direct cast, not "as": if the running application object is not a global_asax
                // this throws InvalidCastException instead of returning null.
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

    // OWNER_IDS lists the database's owners by name (Database.Owners); the metadata is what the action
    // puts in ViewBag.DatabaseMetadata, null when the database's metadata is not available.
    var globalOwnerIDs = Model.Owners.Select(d => d.Name);
    // The "as" casts yield null when ViewBag lacks the entry or holds another type, so neither
    // lookup throws here.
    var master = ViewBag.Master as Dorlavex.Models.Master.DorlavexMaster;

    var databaseMetadata = ViewBag.DatabaseMetadata as DatabaseMetadata;

WriteLiteral("<script");
// The nonce comes from HttpContext.Current.GetNonce() for the current request, so a nonce-based
// Content-Security-Policy can allow this inline script; each request gets its nonce at render
// time.
WriteAttribute("nonce", Tuple.Create(" nonce=\"", 377), Tuple.Create("\"", 415)
, Tuple.Create(Tuple.Create("", 384), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
, 384), false)
);
// This inline script is written before any bundle output, so the DATABASEID and OWNER_IDS globals
// are already defined when later scripts run in document order.
WriteLiteral(" type=\"text/javascript\">\r\n    var DATABASEID = ");
               // Write HTML-encodes the value and puts it into the script with no quotes, so it
               // appears as a bare JavaScript literal.
               Write(Model.ID);
WriteLiteral(";\r\n    var OWNER_IDS = ");
                // The owner names become a JSON array, e.g. owners "Sales" and "Ops" give
                // ["Sales","Ops"] and no owners give []. The string then passes through
                // SafelyBootstrapJsonString before going into the script; a null Owners makes
                // Select throw ArgumentNullException.
                Write(Html.SafelyBootstrapJsonString(JsonConvert.SerializeObject(globalOwnerIDs)));
WriteLiteral(";\r\n</script>\r\n\r\n");
WriteLiteral(@"
");
Write(Html.RenderScriptBundle("models-queryXml"));
WriteLiteral(@"
    
    ");
WriteLiteral(@"
");
Write(Html.RenderScriptBundle("views-shared-query"));
WriteLiteral(@"
");
Write(Html.RenderScriptBundle("views-administration-database-index"));
WriteLiteral(@"

");
Write(Html.RenderStylesheetBundle("administration-database"));
WriteLiteral(@"

<style>
    .page-body {
        padding: 10px;
    }

    div.break {
        margin-right: 10px;
    }

    a.error {
        font-weight: bold;
        text-decoration: underline;
        color: #ee3402; /*$colour-dorlavex-red*/
    }

    #usage_chart {
        bottom: 0px;
        display: block;
        left: 0px;
        position: absolute;
        right: 0px;
        top: 35px;
    }

    .noAccess {
        border: 1px solid #ee3402; /*$colour-dorlavex-red*/
    }

    #tab_split #toolbar {
        padding: 0;
    }
</style>

");
// The markup from Dialog.Choose is written before the page's own dialogs and sits at the same
// level as them.
Write(Dialog.Choose(Html));
WriteLiteral(@"

<div id=""dgLog"" class=""modal hide dorlavex-dialog"">
    <div class=""modal-header"">
        <h3>Build Log</h3>
    </div>
    <div class=""modal-body noselect log-area"">
        <div class="" row"">
            <textarea style=""width:100%;padding-right:1px;"" name=""buildLog"" rows=""22"" cols=""350""></textarea>
        </div>
    </div>
    <div class=""modal-footer"">
        <button class=""btn btn-primary"" data-loading-text=""Please wait..."" data-id=""btnSave"">");
// Button labels come from Language resources and so follow the current language, while headings
// such as "Build Log" and "Edit" are fixed English text.
Write(Language.Close);
WriteLiteral(@"</button>
    </div>
</div>
<div id=""dgEdit"" class=""modal hide dorlavex-dialog"">
    <div class=""modal-header"">
        <h3>Edit</h3>
    </div>
    <div class=""modal-body noselect"">
        <label>Name</label>
        <div>
            <input type=""text"" defaultvalue="""" data-id=""oldPropertyValue"" id=""oldPropertyValue"" value="""" readonly="""">
        </div>
        <label>Title</label>
        <div>
            <input type=""text"" defaultvalue="""" data-id=""newPropertyValue"" id=""newPropertyValue"" value="""">
            <i class=""ui-helper-reset""></i>
        </div>
        <div id=""editDateField"">
            <label>Date Field</label>
            <div class=""btn-group"" data-id=""streamDateDropDown"" data-value="""">
                <button class=""btn btn-default dropdown-toggle"" data-toggle=""dropdown""><span class=""caret""></span></button>
                <ul class=""dropdown-menu""></ul>
            </div>
        </div>

        <div id=""isBalance"">
            <label>Is Balance Brought Forward</label>
            <div class=""btn-group"" data-id=""isBalanceDropDown"" data-value="""">
                <button class=""btn btn-default dropdown-toggle"" data-toggle=""dropdown""><span class=""caret""></span></button>
                <ul class=""dropdown-menu"">
                    <li data-value=""true""><a>Yes</a></li>
                    <li selected data-value=""false""><a>No</a></li>
                </ul>
            </div>
        </div>
    </div>
    <div class=""modal-footer"">
        <button class=""btn btn-default"" data-id=""btnCancel"">");
Write(Language.Cancel);
WriteLiteral(@"</button>
        <button class=""btn btn-primary"" data-id=""btnSave"">");
Write(Language.Save);
WriteLiteral(@"</button>
    </div>
</div>
<div id=""dgRestriction"" data-testid=""dgRestriction"" class=""modal dorlavex-dialog"">
    <div class=""modal-dialog"">
        <div class=""modal-content"">
            <div class=""modal-header"">
                <h4 class=""modal-title"">");
Write(Language.Restriction);
// The UserName and DatabaseName spans are written empty; nothing in this method fills them.
WriteLiteral(@" <span id=""UserName""></span> ");
Write(Language.On);
WriteLiteral(@" <span id=""DatabaseName""></span></h4>
            </div>
            <div class=""modal-body noselect"">
                ");
WriteLiteral(@"
                ");
// The "_Split" partial supplies the body of the restriction dialog; its Delete and Clear buttons
// carry data-help keys for the Administration_Split help entries.
Write(Html.Partial("_Split"));
WriteLiteral(@"
            </div>
            <div class=""modal-footer"">
                <button class=""btn btn-danger left"" data-id=""btnDelete"" data-help=""Administration_Split_Delete"">");
Write(Language.Delete);
WriteLiteral(@"</button>
                <button class=""btn btn-danger left"" data-id=""btnClear"" data-help=""Administration_Split_Clear"">");
Write(Language.Clear);
WriteLiteral(@"</button>
                <button class=""btn btn-default"" data-id=""btnCancel"">");
Write(Language.Cancel);
WriteLiteral(@"</button>
                <button class=""btn btn-primary"" data-id=""btnSave"">");
Write(Language.Save);
WriteLiteral(@"</button>
            </div>
        </div>
    </div>
</div>

<div id=""dgSetting"" class=""modal dorlavex-dialog"">
    <div class=""modal-dialog"">
        <div class=""modal-content"">
            <div class=""modal-header"">
                <h4 class=""modal-title"">");
Write(Language.DatabaseSetting);
// The setting form keeps DatabaseID and ID in hidden data-number inputs, and its required Name and
// Value fields are limited to 50 and 250 characters.
WriteLiteral(@"</h4>
            </div>
            <div class=""modal-body"">
                <form>
                    <input type=""hidden"" name=""DatabaseID"" data-number />
                    <input type=""hidden"" name=""ID"" data-number />
                    <div class=""form-group"">
                        <label for=""Name"">");
Write(Language.Name);
WriteLiteral(@" *</label>
                        <input class=""form-control required"" maxlength=""50"" name=""Name"" type=""text"" />
                    </div>
                    <div class=""form-group"">
                        <label for=""Value"">");
Write(Language.Value);
WriteLiteral(@" *</label>
                        <input class=""form-control required"" maxlength=""250"" name=""Value"" type=""text"" />
                    </div>
                </form>
            </div>
            <div class=""modal-footer"">
                <button class=""btn btn-default"" id=""btnCancel"">");
// Unlike the other dialogs, which mark buttons with data-id, this one uses real id attributes
// btnCancel and btnSave, so no other element on the page may take those ids.
Write(Language.Cancel);
WriteLiteral(@"</button>
                <button class=""btn btn-primary"" id=""btnSave"">");
Write(Language.Save);
WriteLiteral(@"</button>
            </div>
        </div>
    </div>
</div>
");
        }
    }
}
