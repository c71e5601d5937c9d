/*
 * Renders the designer page for one database. It first reads the current user and the
 * financial-statements licence flag and sets the title and header in ViewBag. It then writes the
 * page body and registers three sections (stylesheets, scripts, dialogs) as delegates, which run
 * when the layout renders them. The scripts section publishes model values as JavaScript globals,
 * then adds bundles and Handlebars templates for client code to compile by id. The body pairs nav
 * pills with pages through matching data-page-nav and data-page values. The dialogs section adds
 * more templates and modal dialogs whose lists and tables start empty.
 */
namespace ASP
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Xml.Linq;
    using Dorlavex;
    using Dorlavex.Content.help;
    using Dorlavex.Extensions;
    using Dorlavex.Master;
    using Dorlavex.Master.Models;
    using Dorlavex.Models;
    using Dorlavex.Models.Master;
    using Dorlavex.MultiLingual.LanguageResources;
    using Dorlavex.ViewModels;
    using Shared.Web.Extensions;
    
    #line 10 "..\..\Views\Designer\Index.cshtml"
    using AppContext = Dorlavex.AppContext;
    using Project = Dorlavex.Master.Models.Project;
    
    #line default
    #line hidden
    
    #line 1 "..\..\Views\Designer\Index.cshtml"
    using System.Web.Script.Serialization;
    
    #line default
    #line hidden
    using Dorlavex.ViewModels;
    
    /// <summary>
    /// _Page_Views_Designer_Index_cshtml
    /// </summary>
    public partial class _Page_Views_Designer_Index_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.DesignerViewModel>
    {
        #line hidden
        
        /// <summary>
        /// Executes this instance.
        /// </summary>
        public override void Execute()
        {

WriteLiteral("\r\n");

            
            #line 3 "..\..\Views\Designer\Index.cshtml"
  
    // The master's user decides which privileged parts of the page are emitted at all: the Change
    // Logs tab and page and the New Version button need IsDorlavex, and the Sync button needs Sync
    // administration rights.
    var master = DorlavexMaster.Instance();
    // The user is read once here and used only by the body markup further down; none of the three
    // section delegates reads it. Every privilege check on the page therefore looks at this one
    // object, so a tab and its page cannot disagree about the user within one request.
    var user = master.User;
    
            
            #line default
            #line hidden
            
            #line 7 "..\..\Views\Designer\Index.cshtml"
 // ViewBag is shared with the layout, and in MVC the view body runs before its layout, so values
 // set here are ready when the layout writes its title. With a database whose DisplayName is
 // "Sales", the title becomes "Sales - " followed by the localized Design text.
 ViewBag.Title = Model.Database.DisplayName + " - " + Language.Design;
    // The header carries only the database display name, without the localized suffix that the
    // title adds.
    ViewBag.Header = Model.Database.DisplayName;

    var financialStatementsIsEnabled = false;

    // The context is fetched or created from the current HTTP context, and only its
    // Master.LicenceSettings is read, for the single licence flag below.
    var ctx = AppContext.GetOrCreateFromCurrentHttpContext();

    // This flag is captured by the dialogs section delegate and read only there. Together with
    // Model.Database.IsFinance it decides whether the stream edit dialog offers the Statistical
    // and Variance Stream checkboxes. If either value is false, those two inputs are never written
    // into the page at all, rather than just being hidden.
    financialStatementsIsEnabled = ctx.Master.LicenceSettings.Licence_Financial_Statements;

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

// DefineSection only stores this lambda; nothing inside it is written at this point. The layout
// decides where the stylesheet links land by calling RenderSection for "stylesheets". If the
// layout never renders the section, MVC raises an error for a section that was defined but not
// rendered.
DefineSection("stylesheets", () => {

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 21 "..\..\Views\Designer\Index.cshtml"
// The designer bundle comes first and the two shared bundles after it. In CSS a later rule wins
// over an earlier one of equal specificity, so the shared sync-view and SQL editor styles can
// override designer rules, not the other way round. Reordering these calls can therefore change
// how the page looks.
Write(Html.RenderStylesheetBundle("designer"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 22 "..\..\Views\Designer\Index.cshtml"
Write(Html.RenderStylesheetBundle("shared-sync-view"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 23 "..\..\Views\Designer\Index.cshtml"
Write(Html.RenderStylesheetBundle("shared-dorlavexSqlEditor"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

});

WriteLiteral("\r\n");

// The scripts section runs in document order: one inline block of globals, then the script
// bundles, then the templates. The globals come first so that anything executed afterwards can
// read DATABASEID and the other variables as soon as it starts.
DefineSection("scripts", () => {

WriteLiteral("\r\n    <script");

// WriteAttribute writes nonce="..." around the value from GetNonce. A Content-Security-Policy that
// lists the same nonce lets this inline script run. The integers in the tuples are source
// positions and do not change the text written. The false flag marks the value as non-literal, so
// it is HTML-encoded. If the value is null, WriteAttribute leaves out the whole attribute.
WriteAttribute("nonce", Tuple.Create(" nonce=\"", 939), Tuple.Create("\"", 978)
            
            #line 27 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 947), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 947), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n    var DATABASEID = ");

            
            #line 28 "..\..\Views\Designer\Index.cshtml"
                // The ID is written with no quotes around it, so it becomes a bare JavaScript
                // expression. A numeric ID such as 42 gives var DATABASEID = 42; and script code
                // receives a number, not a string. Write HTML-encodes the text but does not add
                // any JavaScript quoting.
                Write(Model.Database.ID);

            
            #line default
            #line hidden
WriteLiteral(";\r\n    var DATABASETYPE = \"");

            
            #line 29 "..\..\Views\Designer\Index.cshtml"
                   // The type is placed inside double quotes, so the browser always sees a string
                   // literal. Write encodes a double quote as &quot;, which keeps the literal
                   // intact, but the script then sees the entity text rather than a quote
                   // character.
                   Write(Model.Database.Type);

            
            #line default
            #line hidden
WriteLiteral("\";\r\n    var ISVALIDDESIGN = \"");

            
            #line 30 "..\..\Views\Designer\Index.cshtml"
                    // ISVALIDDESIGN is quoted, so JavaScript gets a string, never a boolean. If
                    // IsValidDesign is a bool, bool.ToString writes "True" or "False". Both are
                    // non-empty strings and so both are truthy: a bare if (ISVALIDDESIGN) test
                    // passes either way. Client checks have to compare the text instead.
                    Write(Model.IsValidDesign);

            
            #line default
            #line hidden
WriteLiteral("\";\r\n    var MISSINGDATAITEMS = ");

            
            #line 31 "..\..\Views\Designer\Index.cshtml"
                      // JavaScriptSerializer turns the collection into JSON text; an empty list
                      // becomes [] and a null reference becomes null. That text passes through
                      // SafelyBootstrapJsonString before Write, and the result is placed unquoted
                      // after the equals sign, so the script receives it as an array or object
                      // expression.
                      Write(Html.SafelyBootstrapJsonString(new JavaScriptSerializer().Serialize(Model.MissingDataItems)));

            
            #line default
            #line hidden
WriteLiteral(";\r\n    var MISSINGMAPPINGS = ");

            
            #line 32 "..\..\Views\Designer\Index.cshtml"
                     // Same steps as MISSINGDATAITEMS, applied to MissingMappings: serialize with
                     // JavaScriptSerializer, pass through SafelyBootstrapJsonString, then write
                     // unquoted into the global assignment.
                     Write(Html.SafelyBootstrapJsonString(new JavaScriptSerializer().Serialize(Model.MissingMappings)));

            
            #line default
            #line hidden
WriteLiteral(";\r\n    var UNMAPPEDDIMENSIONS = ");

            
            #line 33 "..\..\Views\Designer\Index.cshtml"
                        // Same steps again for UnmappedDimensions. The three lists are serialized
                        // separately, each with its own JavaScriptSerializer instance, so each
                        // global holds independent JSON.
                        Write(Html.SafelyBootstrapJsonString(new JavaScriptSerializer().Serialize(Model.UnmappedDimensions)));

            
            #line default
            #line hidden
WriteLiteral(";\r\n    </script>\r\n\r\n");

WriteLiteral("    ");

            
            #line 37 "..\..\Views\Designer\Index.cshtml"
// If these bundles render as ordinary blocking script elements, the browser runs them in the order
// they are written here. A bundle can then rely only on definitions made by the inline block above
// it and by the bundles before it. That is why the sync item data and designer models load ahead
// of the designer index view script.
Write(Html.RenderScriptBundle("views-shared-sync-item-data"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 38 "..\..\Views\Designer\Index.cshtml"
Write(Html.RenderScriptBundle("models-designer"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 39 "..\..\Views\Designer\Index.cshtml"
Write(Html.RenderScriptBundle("views-designer-index"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 40 "..\..\Views\Designer\Index.cshtml"
Write(Html.RenderScriptBundle("administration-home-designer-js2"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 41 "..\..\Views\Designer\Index.cshtml"
Write(Html.RenderScriptBundle("shared-schedule-js2"));

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

WriteLiteral("    ");

            
            #line 43 "..\..\Views\Designer\Index.cshtml"
Write(Html.RenderScriptBundle("views-shared-sync-view"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 44 "..\..\Views\Designer\Index.cshtml"
Write(Html.RenderScriptBundle("views-shared-dorlavexSqlEditor"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 45 "..\..\Views\Designer\Index.cshtml"
Write(Dialog.MeasuresFormattingStringBuilder());

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

WriteLiteral("    ");

            
            #line 47 "..\..\Views\Designer\Index.cshtml"
Write(UI.SyncItemTemplates());

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n    ");

WriteLiteral("\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 2053), Tuple.Create("\"", 2092)
            
            #line 50 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 2061), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 2061), false)
);

WriteLiteral(" id=\"ulValidationMessages\"");

// A script element whose type is text/x-handlebars-template is not executed by the browser; its
// contents stay as text that client code reads by the element's id and compiles. No template in
// this page uses triple braces, so Handlebars HTML-escapes every value it inserts.
WriteLiteral(" type=\"text/x-handlebars-template\"");

// Renders one li for each entry of messages. For messages ["Title is required", "Duplicate name"]
// the output is a ul holding two li elements. An empty or missing array gives an empty ul.
WriteLiteral(">\r\n        <ul>\r\n            {{#each messages}}\r\n            <li>{{this}}</li>\r\n  " +
"          {{/each}}\r\n        </ul>\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 2299), Tuple.Create("\"", 2338)
            
            #line 59 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 2307), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 2307), false)
);

WriteLiteral(" id=\"itemPanelDataSources\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// A two-level list: one parent li per entry of models, holding a nested ul of that model's items.
// The data-name attribute on the parent carries sourceTitle, which is the same text shown in its
// span.
WriteLiteral(">\r\n        {{#each models}}\r\n        <li class=\"list-parent-item\" data-name=");

WriteLiteral("\"");
WriteLiteral("{{sourceTitle}}");
WriteLiteral("\"");

// isUserSource picks the icon: user sources show ico-share and all others show ico-refresh. The
// same flag is read again from inside the items loop to decide whether a delete icon appears.
WriteLiteral(">\r\n            {{#if isUserSource}}\r\n            <i class=\"ico-share\"></i>\r\n  " +
"          {{else}}\r\n            <i class=\"ico-refresh\"></i>\r\n            {{/i" +
"f}}\r\n            <span>{{sourceTitle}}");

WriteLiteral("</span>\r\n\r\n            <i class=\"ico-up right ico16\"></i>\r\n            <ul class" +
"=\"ulItemsGrouped\">\r\n                {{#each items}}\r\n                <li data-item-id" +
"=");

WriteLiteral("\"");
WriteLiteral("{{id}}");
WriteLiteral("\"");

WriteLiteral(" data-item-source=");

WriteLiteral("\"");
// Inside each items entry, ../ steps up to the enclosing model. Every item li therefore carries
// its own id and name along with its parent source's sourceName and sourceID, without repeating
// them in each item's data.
WriteLiteral("{{../sourceName}}");
WriteLiteral("\"");

WriteLiteral(" data-item-source-id=");

WriteLiteral("\"");
WriteLiteral("{{../sourceID}}");
WriteLiteral("\"");

WriteLiteral(" data-item-name=");

WriteLiteral("\"");
WriteLiteral("{{name}}");
WriteLiteral("\"");

WriteLiteral(" data-is-like-budget=");

WriteLiteral("\"");
// Handlebars writes true and false as the text "true" and "false", and null or undefined as an
// empty string. Code reading data-is-like-budget or data-is-like-monthly-budget gets one of those
// strings, not a boolean.
WriteLiteral("{{looksLikeBudgetData}}");
WriteLiteral("\"");

WriteLiteral(" data-is-like-monthly-budget=");

WriteLiteral("\"");
WriteLiteral("{{looksLikeMonthlyBudgetData}}");
WriteLiteral("\"");

WriteLiteral(" data-item-origin=");

WriteLiteral("\"");
WriteLiteral("{{origin}}");
WriteLiteral("\"");

// The panel-list-draggable class is on every item li, whatever its source. The link's title
// repeats the name so that text cut off in the panel can still be read on hover.
WriteLiteral(" class=\"panel-list-draggable\">\r\n                    <a href=\"#\"");

WriteLiteral(" data-toggle=\"modal\"");

WriteLiteral(" title=");

WriteLiteral("\"");
WriteLiteral("{{name}}");
WriteLiteral("\"");

WriteLiteral(">");

WriteLiteral("{{name}}");

// ../isUserSource is the parent source's flag, so every item under a user source gets the
// ico-trash icon and items under any other source get none. Items cannot differ from their parent
// in this respect.
WriteLiteral("</a>\r\n                    {{#if ../isUserSource}}\r\n                    <i class=\"ic" +
"o-trash right ico12\"></i>\r\n                    {{/if}}\r\n                </li" +
">\r\n                {{/each}}\r\n            </ul>\r\n        </li>\r\n        {{/e" +
"ach}}\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 3476), Tuple.Create("\"", 3515)
            
            #line 85 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 3484), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 3484), false)
);

WriteLiteral(" id=\"panelSampleData\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// Sample data table. The column headers come from columns, and the body rows come from rows, which
// is an array of arrays.
WriteLiteral(">\r\n        <table id=\"tblPreviewData\"");

WriteLiteral(" class=\"table table-dorlavex-bordered table-striped\"");

WriteLiteral(">\r\n            <thead>\r\n                <tr>\r\n                    {{#each " +
"columns}}\r\n                    <th data-column-id=\"");

// The written pieces join to form {{@index}}, the zero-based position in the each loop. The first
// column gets data-column-id="0" and the third gets "2", so column ids follow column order and not
// anything inside each column object.
WriteLiteral("{{");
WriteLiteral("@");
WriteLiteral("index}}");
WriteLiteral("\"");

WriteLiteral(" data-column-name=\"");
WriteLiteral("{{name}}");
WriteLiteral("\"");

WriteLiteral("> ");

WriteLiteral("{{name}}");

// Each row is itself iterated with {{#each this}}, so rows must be arrays of cell values. With
// rows [[1,"a"],[2,"b"]] the table gets two tr elements with two td each. A row shorter than
// columns gives a short row, since nothing pads it.
WriteLiteral(" </th>\r\n                    {{/each}}\r\n                </tr>\r\n          " +
"  </thead>\r\n            {{#each rows}}\r\n            <tr>\r\n                {{#" +
"each this}}\r\n                <td> ");

WriteLiteral("{{this}}");

WriteLiteral(" </td>\r\n                {{/each}}\r\n            </tr>\r\n            {{/each" +
"}}\r\n        </table>\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 4147), Tuple.Create("\"", 4186)
            
            #line 107 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 4155), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 4155), false)
);

WriteLiteral(" id=\"divMappingDataTableContainer\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// The transform-column button group appears only when addTransformColumnEnabled is truthy;
// otherwise the template holds just the data-item-data container. The button's dropdown-menu
// starts empty.
WriteLiteral(">\r\n        <div class=\"mapping-table\">\r\n            {{#if addTransformColumnE" +
"nabled}}\r\n            <div class=\"btn-group\" data-id=\"dsNewColumn\" title=");

WriteLiteral("\"");

            
            #line 112 "..\..\Views\Designer\Index.cshtml"
                                                             // This Language value is resolved on the server
                                                             // while the page is rendered. Its localized text is
                                                             // fixed into the template before the browser ever
                                                             // compiles it, so the template does not need the
                                                             // resource at runtime.
                                                             Write(Language.AddTransformColumn);

            
            #line default
            #line hidden

WriteLiteral("\"");

WriteLiteral(">\r\n                <button class=\"btn btn-success btn-ico dropdown-toggle\" data-id" +
"=\"btnNew\" aria-expanded=\"false\" data-toggle=\"dropdown\" data-help=\"Designer_Tra" +
"nsformButton\"><i class=\"ico-plus\"></i></button>\r\n                <ul class=\"" +
"dropdown-menu\"></ul>\r\n            </div>\r\n            {{/if}}\r\n            <div " +
"class=\"data-item-data\"></div>\r\n        </div>\r\n    </script>\r\n\r\n    <script" +
"");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 4826), Tuple.Create("\"", 4865)
            
            #line 119 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 4834), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 4834), false)
);

WriteLiteral(" id=\"divCustomisedColumnTitle\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// The icon class is made by joining ico- with icoType. An icoType of "measure" gives
// class="ico-measure ico12", and an empty icoType leaves a bare ico- class. mappedToModelTitle
// shows above the editable title.
WriteLiteral(">\r\n        <div class=\"mapping-table-column-title\">\r\n            <div class=");

WriteLiteral("\"");
WriteLiteral("sub-title");
WriteLiteral("\"");

WriteLiteral(">\r\n                <i class=\"ico-");

WriteLiteral("{{icoType}}");

WriteLiteral(" ico12\" /><span class=\"subtitle-text\">");

WriteLiteral("{{mappedToModelTitle}}");

WriteLiteral("</span>\r\n            </div>\r\n            <div>\r\n                <span>");

WriteLiteral("{{title}}");

WriteLiteral("</span><i class=\"ico-edit\" />\r\n            </div>\r\n        </div>\r\n    </sc" +
"ript>\r\n\r\n    ");

WriteLiteral("\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 5322), Tuple.Create("\"", 5361)
            
            #line 137 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 5330), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 5330), false)
);

WriteLiteral(" id=\"dimDataItemDiv\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// An empty container marked with the page's id and name. The class mapping-tables-container
// matches the one used by the strDataItemPillDiv template further down.
WriteLiteral(">\r\n        <div data-page-id=");

WriteLiteral("\"");
WriteLiteral("{{id}}");
WriteLiteral("\"");

WriteLiteral(" data-page=");

WriteLiteral("\"");
WriteLiteral("{{name}}");
WriteLiteral("\"");

WriteLiteral(" class=\"mapping-tables-container\">\r\n        </div>\r\n    </script>\r\n\r\n    <s" +
"cript");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 5554), Tuple.Create("\"", 5593)
            
            #line 142 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 5562), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 5562), false)
);

WriteLiteral(" id=\"dimensionMappingContent\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// A tab pane that starts hidden through the hide class. Its pills list holds an Add placeholder
// with the localized Drag Here text and a hidden More dropdown, whose menu starts empty.
WriteLiteral(">\r\n        <div data-item-id=");

WriteLiteral("\"");
WriteLiteral("{{id}}");
WriteLiteral("\"");

WriteLiteral(" data-item-name=");

WriteLiteral("\"");
WriteLiteral("{{name}}");
WriteLiteral("\"");

WriteLiteral(" class=\"tab-pane hide dimensionMappingContent\">\r\n            <div class=\"mapping" +
"NavDiv\">\r\n                <ul class=\"nav nav-pills mappingPills\">\r\n                  " +
"  <li class=\"addPlaceholder\"><a href=\"#\">");

            
            #line 147 "..\..\Views\Designer\Index.cshtml"
                                                       Write(Language.DragHere);

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                    <li id=\"lastTab\" class=\"hide\">\r\n                    " +
"    <a class=\"btn dropdown-toggle \" data-toggle=\"dropdown\" href=\"#\">\r\n          " +
"                  ");

            
            #line 149 "..\..\Views\Designer\Index.cshtml"
                           Write(Language.More);

            
            #line default
            #line hidden

WriteLiteral(" <span class=\"caret\"></span>\r\n                        </a>\r\n                  " +
"      <ul class=\"dropdown-menu dropdown-menu-right\" id=\"collapsed\"></ul>\r\n     " +
"               </li>\r\n                </ul>\r\n            </div>\r\n        </div" +
">\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 6405), Tuple.Create("\"", 6444)
            
            #line 157 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 6413), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 6413), false)
);

WriteLiteral(" id=\"dimensionLinkFieldTable\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// A bare wrapper holding an empty link-field-table div, for content added after the template is
// rendered.
WriteLiteral(">\r\n        <div class=\"link-field-table-container\">\r\n            <div class=\"link" +
"-field-table\"></div>\r\n        </div>\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 6655), Tuple.Create("\"", 6694)
            
            #line 162 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 6663), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 6663), false)
);

WriteLiteral(" id=\"mappingChildDimensionRow\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// The class attribute is built from fragments. With isLocked true and isCorrelated false it reads
// "child-dimension panel-item-row locked". With both true it reads "child-dimension panel-item-row
// locked correlated". With both false only the first two classes remain.
WriteLiteral(">\r\n        <tr data-item-id=");

WriteLiteral("\"");
WriteLiteral("{{id}}");
WriteLiteral("\"");

WriteLiteral(" data-item-name=");

WriteLiteral("\"");
WriteLiteral("{{name}}");
WriteLiteral("\"");

WriteLiteral(" class=\"child-dimension panel-item-row");

WriteLiteral("{{");
WriteLiteral("#if isLocked");
WriteLiteral("}}");

WriteLiteral(" locked");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral("{{");
WriteLiteral("#if isCorrelated");
WriteLiteral("}}");

WriteLiteral(" correlated");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral("\">\r\n            <td class=\"element-control dimension-move\"><i class=\"ico-move" +
"\"></i></td>\r\n            <td class=\"panel-item-name\"><span>");

WriteLiteral("{{title}}");

WriteLiteral("</span> <i title=\"");

            
            #line 167 "..\..\Views\Designer\Index.cshtml"
                                              // The dependency icon's tooltip is localized on the
                                              // server. The orphan-blank class is fixed in this
                                              // markup, so any change to how the icon looks has to
                                              // come from the client side.
                                              Write(Language.ThisItemHasOtherDependencies);

            
            #line default
            #line hidden

WriteLiteral("\" class=\"ico-traffic orphan-blank\"></i></td>\r\n            <td class=\"element-c" +
"ontrol\"><i class=\"ico-merge\"></i></td>\r\n            <td class=\"element-control" +
" dimension-edit\">\r\n                <i data-item-id=\"");

WriteLiteral("{{");
WriteLiteral("id");
WriteLiteral("}}");

WriteLiteral("\"\r\n                   class=\"ico-edit dimension-edit\"></i>\r\n            </" +
"td>\r\n            <td class=\"element-control dimension-link\"><i class=\"ico-link\">" +
"</i></td>\r\n            <td class=\"element-control dimension-cross\">");

// The #if and #unless on the same isCorrelated value make the last cell hold exactly one icon:
// ico-lock for a correlated child and ico-cross for any other. A correlated child therefore shows
// a lock in place of the remove cross.
WriteLiteral("{{");
WriteLiteral("#if isCorrelated");
WriteLiteral("}}");

WriteLiteral("<i class=\"ico-lock\"></i>");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral("");

WriteLiteral("{{");
WriteLiteral("#unless isCorrelated");
WriteLiteral("}}");

WriteLiteral("<i class=\"ico-cross\"></i>");

WriteLiteral("{{");
WriteLiteral("/unless");
WriteLiteral("}}");

WriteLiteral("</td>\r\n        </tr>\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 7724), Tuple.Create("\"", 7763)
            
            #line 179 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 7732), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 7732), false)
);

WriteLiteral(" id=\"mappingDateRow\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// The date row carries only the id and the isLocked class. Its name cell shows the localized Date
// text rather than a title from the data, so every date row looks the same apart from its id.
WriteLiteral(">\r\n        <tr data-item-id=");

WriteLiteral("\"");
WriteLiteral("{{id}}");
WriteLiteral("\"");

WriteLiteral(" class=\"panel-item-row ");

WriteLiteral("{{");
WriteLiteral("#if isLocked");
WriteLiteral("}}");

WriteLiteral("locked");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral("\">\r\n            <td class=\"element-control control-move\"><i class=\"ico-move" +
"\"></i></td>\r\n            <td class=\"panel-item-name\"> <span>");

            
            #line 181 "..\..\Views\Designer\Index.cshtml"
                                          Write(Language.Date);

            
            #line default
            #line hidden

WriteLiteral("</span> <i title=\"");

            
            #line 181 "..\..\Views\Designer\Index.cshtml"
                                                             Write(Language.ThisItemHasOtherDependencies);

            
            #line default
            #line hidden

WriteLiteral("\" class=\"ico-traffic orphan-blank\"></i></td>\r\n            <td class=\"element-c" +
"ontrol control-jump-to-data-item\"><i class=\"ico-merge\"></i></td>\r\n            <" +
"td class=\"element-control control-edit\"><i class=\"ico-edit\"></i></td>\r\n       " +
"     <td class=\"element-control control-cross\"><i class=\"ico-cross\"></i></td>\r\n" +
"        </tr>\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 8468), Tuple.Create("\"", 8507)
            
            #line 187 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 8476), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 8476), false)
);

WriteLiteral(" id=\"mappingDimensionRow\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// A parent dimension is a div wrapping a table. The header row repeats the id, name and locked
// state of the outer div, and the empty tbody is left for rows added later.
WriteLiteral(">\r\n        <div data-item-name=");

WriteLiteral("\"");
WriteLiteral("{{name}}");
WriteLiteral("\"");

WriteLiteral(" data-item-id=");

WriteLiteral("\"");
WriteLiteral("{{id}}");
WriteLiteral("\"");

WriteLiteral(" class=\"parent-dimension ");

WriteLiteral("{{");
WriteLiteral("#if isLocked");
WriteLiteral("}}");

WriteLiteral("locked");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral("\">\r\n            <table class=\"panel-items-table\">\r\n                <thead>\r\n " +
"                   <tr data-item-id=");

WriteLiteral("\"");
WriteLiteral("{{id}}");
WriteLiteral("\"");

WriteLiteral(" data-item-name=");

WriteLiteral("\"");
WriteLiteral("{{name}}");
WriteLiteral("\"");

WriteLiteral(" class=\"panel-item-row ");

WriteLiteral("{{");
WriteLiteral("#if isLocked");
WriteLiteral("}}");

WriteLiteral("locked");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral("\">\r\n                        <td class=\"element-control dimension-move\">" +
"<i class=\"ico-move\"></i></td>\r\n                        <td class=\"panel-item" +
"-name\"><span>");

WriteLiteral("{{title}}");

WriteLiteral("</span> <i title=\"");

            
            #line 192 "..\..\Views\Designer\Index.cshtml"
                                                          Write(Language.ThisItemHasOtherDependencies);

            
            #line default
            #line hidden

WriteLiteral("\" class=\"ico-traffic orphan-blank\"></i></td>\r\n                        <t" +
"d class=\"element-control control-jump-to-data-item\"><i class=\"ico-merge\"></" +
"i></td>\r\n                        <td class=\"element-control dimension-edit\"" +
">\r\n                            <i data-item-id=\"");

WriteLiteral("{{");
WriteLiteral("id");
WriteLiteral("}}");

WriteLiteral("\"\r\n                               class=\"ico-edit dimension-edit\"></" +
"i>\r\n                        </td>\r\n                        <td class=\"eleme" +
"nt-control dimension-link\"><i class=\"ico-link\"></i></td>\r\n                " +
"        <td class=\"element-control dimension-cross\"><i class=\"ico-cross\"></i" +
"></td>\r\n                    </tr>\r\n                </thead>\r\n                <" +
"tbody></tbody>\r\n            </table>\r\n        </div>\r\n    </script>\r\n\r\n    <s" +
"cript");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 9837), Tuple.Create("\"", 9876)
            
            #line 202 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 9845), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 9845), false)
);

WriteLiteral(" id=\"mappingMeasureRow\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// Two optional classes separated by a fixed space. With isScalar and isLocked both true the value
// reads "panel-item-row scalar-row locked". With both false it is "panel-item-row " followed by a
// single space.
WriteLiteral(">\r\n        <tr data-item-id=");

WriteLiteral("\"");
WriteLiteral("{{id}}");
WriteLiteral("\"");

WriteLiteral(" class=\"panel-item-row ");

WriteLiteral("{{");
WriteLiteral("#if isScalar");
WriteLiteral("}}");

WriteLiteral("scalar-row");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral(" ");

WriteLiteral("{{");
WriteLiteral("#if isLocked");
WriteLiteral("}}");

WriteLiteral("locked");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral("\">\r\n            <td class=\"element-control control-move\"><i class=\"ico-move\">" +
"</i></td>\r\n            <td class=\"panel-item-name\"><span>");

WriteLiteral("{{title}}");

WriteLiteral("</span> <i title=\"");

            
            #line 204 "..\..\Views\Designer\Index.cshtml"
                                                                         Write(Language.ThisItemHasOtherDependencies);

            
            #line default
            #line hidden

WriteLiteral("\" class=\"ico-traffic orphan-blank\"></i> </td>\r\n            <td class=\"element-" +
"control control-jump-to-data-item\"><i class=\"ico-merge\"></i></td>\r\n            " +
"<td class=\"element-control control-edit\"><i class=\"ico-edit\"></i></td>\r\n      " +
"      <td class=\"element-control control-cross\"><i class=\"ico-cross\"></i></td>" +
"\r\n        </tr>\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 10613), Tuple.Create("\"", 10652)
            
            #line 209 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 10621), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 10621), false)
);

WriteLiteral(" id=\"mappingPropertyRow\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// A property row follows the measure row layout. It adds a control-link cell and has no scalar
// class.
WriteLiteral(">\r\n        <tr data-item-id=");

WriteLiteral("\"");
WriteLiteral("{{id}}");
WriteLiteral("\"");

WriteLiteral(" class=\"panel-item-row ");

WriteLiteral("{{");
WriteLiteral("#if isLocked");
WriteLiteral("}}");

WriteLiteral("locked");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral("\">\r\n            <td class=\"element-control control-move\"><i class=\"ico-move" +
"\"></i></td>\r\n            <td class=\"panel-item-name\"><span>");

WriteLiteral("{{title}}");

WriteLiteral("</span><i title=\"");

            
            #line 211 "..\..\Views\Designer\Index.cshtml"
                                                         Write(Language.ThisItemHasOtherDependencies);

            
            #line default
            #line hidden

WriteLiteral("\" class=\"ico-traffic orphan-blank\"></i></td>\r\n            <td class=\"element-" +
"control control-jump-to-data-item\"><i class=\"ico-merge\"></i></td>\r\n            " +
"<td class=\"element-control control-edit\"><i class=\"ico-edit\"></i></td>\r\n      " +
"      <td class=\"element-control control-link\"><i class=\"ico-link\"></i>\r\n     " +
"       <td class=\"element-control control-cross\"><i class=\"ico-cross\"></i></td>" +
"\r\n        </tr>\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 11433), Tuple.Create("\"", 11472)
            
            #line 217 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 11441), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 11441), false)
);

WriteLiteral(" id=\"divCustomisedLinkFieldColumnTitle\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// A link-field column header with a title and a small close button showing the multiplication sign
// as its label.
WriteLiteral(">\r\n        <div class=\"link-field-table-column-title\">\r\n            <div cla" +
"ss=\"title-container\">");

WriteLiteral("{{title}}");

WriteLiteral("</div>\r\n            <div class=\"little-cross-container\">\r\n             " +
"   <button class=\"close\" type=\"button\">×</button>\r\n            </div>\r\n     " +
"   </div>\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 11838), Tuple.Create("\"", 11877)
            
            #line 226 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 11846), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 11846), false)
);

WriteLiteral(" id=\"addFilterColumns\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// One option per column. data-value and the visible text both use name, and data-type carries
// dataType so that later code can tell columns of different types apart.
WriteLiteral(">\r\n        <option data-value=");

WriteLiteral("\"");
WriteLiteral("{{name}}");
WriteLiteral("\"");

WriteLiteral(" data-type=");

WriteLiteral("\"");
WriteLiteral("{{dataType}}");
WriteLiteral("\"");

WriteLiteral(">");

WriteLiteral("{{name}}");

WriteLiteral("</option>\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 12047), Tuple.Create("\"", 12086)
            
            #line 229 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 12055), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 12055), false)
);

WriteLiteral(" id=\"newDimDataItemPill\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// The navigation pill for a data item page. data-page-nav holds the item name, and data-source-id
// links the pill to its source.
WriteLiteral(">\r\n        <li data-page-id=");

WriteLiteral("\"");
WriteLiteral("{{id}}");
WriteLiteral("\"");

WriteLiteral(" data-page-nav=");

WriteLiteral("\"");
WriteLiteral("{{name}}");
WriteLiteral("\"");

WriteLiteral(" data-source-id=");

WriteLiteral("\"");
WriteLiteral("{{sourceID}}");
WriteLiteral("\"");

WriteLiteral(">\r\n            <a class=\"designer-tab-content");

WriteLiteral("{{");
WriteLiteral("#if isLocked");
WriteLiteral("}}");

WriteLiteral(" locked");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral("\" href=\"#\">\r\n                <i class=\"ico-move\"></i>\r\n                <i c" +
"lass=\"ico-filter\"></i>\r\n                ");

WriteLiteral("{{");
// The search icon is written only when canOpenSyncViewDialog is truthy. The move and filter icons
// appear on every pill.
WriteLiteral("#if canOpenSyncViewDialog");
WriteLiteral("}}");

WriteLiteral("\r\n                <i class=\"ico-search\"></i>\r\n                ");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral("\r\n                ");

WriteLiteral("{{");
// Views get an italic title and other items a plain one. Both branches show the same name, so the
// only difference is the inline font style.
WriteLiteral("#if isView");
WriteLiteral("}}");

WriteLiteral("\r\n                    <div class=\"title\" style=\"font-style: italic\">");

WriteLiteral("{{name}}");

WriteLiteral("</div>\r\n                ");

WriteLiteral("{{");
WriteLiteral("else");
WriteLiteral("}}");

WriteLiteral("\r\n                    <div class=\"title\">");

WriteLiteral("{{name}}");

WriteLiteral("</div>\r\n                ");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral("\r\n                <div class=\"close\">×</div>\r\n                <i title=");

WriteLiteral("\"");
WriteLiteral("{{Language.InternallyManaged}}");
WriteLiteral("\"");

WriteLiteral(" class=\"ico-lock\"></i>\r\n            </a>\r\n        </li>\r\n    </script>\r\n\r" +
"\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 12932), Tuple.Create("\"", 12971)
            
            #line 251 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 12940), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 12940), false)
);

WriteLiteral(" id=\"strDataItemPillDiv\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// {{Active}} is appended straight into the class list. Passing a class name such as active in
// Active marks the container, and leaving it out writes only a trailing space.
WriteLiteral(">\r\n        <div data-page-id=");

WriteLiteral("\"");
WriteLiteral("{{id}}");
WriteLiteral("\"");

WriteLiteral(" data-page=");

WriteLiteral("\"");
WriteLiteral("{{name}}");
WriteLiteral("\"");

WriteLiteral(" class=\"mapping-tables-container ");

WriteLiteral("{{");
WriteLiteral("Active");
WriteLiteral("}}");

WriteLiteral("\">\r\n        </div>\r\n    </script>\r\n\r\n    ");

WriteLiteral("\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 13204), Tuple.Create("\"", 13243)
            
            #line 257 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 13212), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 13212), false)
);

WriteLiteral(" id=\"aClickableDetailWrapper\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// The link keeps the full detail in data-detail and shows trimmedDetail as its text. Both are
// escaped by Handlebars, so quotes or angle brackets in a log message cannot break out of the
// attribute.
WriteLiteral(">\r\n        <a class=\"clickable-detail\" data-log=");

WriteLiteral("\"");
WriteLiteral("{{id}}");
WriteLiteral("\"");

WriteLiteral(" data-log-type=");

WriteLiteral("\"");
WriteLiteral("{{type}}");
WriteLiteral("\"");

WriteLiteral(" data-detail=");

WriteLiteral("\"");
WriteLiteral("{{detail}}");
WriteLiteral("\"");

WriteLiteral(">");

WriteLiteral("{{trimmedDetail}}");

WriteLiteral("</a>\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 13465), Tuple.Create("\"", 13504)
            
            #line 260 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 13473), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 13473), false)
);

WriteLiteral(" id=\"fullDetails\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// The detail goes inside a pre element, so its line breaks and spacing are kept as they are. The
// bold label is localized on the server.
WriteLiteral(">\r\n        <b>");

            
            #line 261 "..\..\Views\Designer\Index.cshtml"
      Write(Language.Detail);

            
            #line default
            #line hidden

WriteLiteral("</b>\r\n        <pre>");

WriteLiteral("{{detail}}");

WriteLiteral("</pre>\r\n    </script>\r\n\r\n    ");

WriteLiteral("\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 13675), Tuple.Create("\"", 13714)
            
            #line 266 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 13683), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 13683), false)
);

WriteLiteral(" id=\"dateFormats\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

WriteLiteral(">\r\n        ");

// Inside {{#each this}}, {{key}} and {{value}} read properties of each element. The data must
// therefore be a list of objects with key and value fields. A plain map would need @key, because
// {{key}} would then look for a property named key on each value.
WriteLiteral("{{#each this}}");

WriteLiteral("\r\n        <li data-value=");

WriteLiteral("\"");
WriteLiteral("{{key}}");
WriteLiteral("\"");

WriteLiteral(">");

WriteLiteral("<a>");
WriteLiteral("{{value}}");

WriteLiteral("</a></li>\r\n        ");

WriteLiteral("{{/each}}");

WriteLiteral("\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 13896), Tuple.Create("\"", 13935)
            
            #line 272 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 13904), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 13904), false)
);

WriteLiteral(" id=\"periodTypeRows\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

WriteLiteral(">\r\n        ");

// Each period type gives a checkbox, a label and an options button. The label's for value matches
// the checkbox id option_ followed by the type id, so clicking the title toggles the box. Because
// of that, ids must be unique across the period types shown.
WriteLiteral("{{#each periodTypes}}");

WriteLiteral("\r\n        <tr>\r\n            <td class=\"col-md-2\"><input type=\"checkbox\"" +
" id=\"option_");

WriteLiteral("{{id}}");

WriteLiteral("\" data-name=");

WriteLiteral("\"");
WriteLiteral("{{name}}");
WriteLiteral("\"");

WriteLiteral(" data-id=");

WriteLiteral("\"");
WriteLiteral("{{id}}");
WriteLiteral("\"");

// data-moving and data-quantity store each type's moving and quantity values on its checkbox, so
// they can be read back when the box is handled.
WriteLiteral(" data-moving=");

WriteLiteral("\"");
WriteLiteral("{{moving}}");
WriteLiteral("\"");

WriteLiteral(" data-quantity=");

WriteLiteral("\"");
WriteLiteral("{{quantity}}");
WriteLiteral("\"");

WriteLiteral(" /> </td>\r\n            <td>\r\n                <label for=\"option_");

WriteLiteral("{{id}}");

WriteLiteral("\">");

WriteLiteral("{{title}}");

WriteLiteral("</label>\r\n            </td>\r\n            <td>\r\n                <div class=");

WriteLiteral("\"");
WriteLiteral("input-group-btn");
WriteLiteral("\"");

WriteLiteral(">\r\n                    <button class=\"btn btn-default\" type=\"button\" data-id=" +
"\"btnOptions\">...</button>\r\n                </div>\r\n            </td>\r\n       " +
" </tr>\r\n        ");

WriteLiteral("{{/each}}");

WriteLiteral("\r\n    </script>\r\n\r\n    ");

WriteLiteral("\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 14611), Tuple.Create("\"", 14650)
            
            #line 289 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 14619), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 14619), false)
);

WriteLiteral(" id=\"supportedFileTypes\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// The six extensions listed are fixed text and are not built from data. If the accepted upload
// types change, this message has to be edited by hand.
WriteLiteral(">\r\n        <div id=\"supportedFileTypesMessage\">\r\n            <p>");

            
            #line 291 "..\..\Views\Designer\Index.cshtml"
          Write(Language.TheSelectedFileTypeIsNotSupportedForUploadSupportedFileTypesIncludeTheFollowing);

            
            #line default
            #line hidden

WriteLiteral("</p>\r\n            <ul>\r\n                <li>txt</li>\r\n                <li>csv</" +
"li>\r\n                <li>psv</li>\r\n                <li>xls</li>\r\n              " +
"  <li>xlsx</li>\r\n                <li>xlsb</li>\r\n            </ul>\r\n        </d" +
"iv>\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 15131), Tuple.Create("\"", 15170)
            
            #line 303 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 15139), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 15139), false)
);

WriteLiteral(" id=\"divCaseTransformDialogBody\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// The title field holds at most 50 characters and is required. The note next to the New button is
// localized and reminds the user that free text in an expression goes in single quotes.
WriteLiteral(">\r\n        <div class=\"case-dialog-body\">\r\n            <div class=\"form-group\">\r" +
"\n                <label class=\"control-label\">");

            
            #line 305 "..\..\Views\Designer\Index.cshtml"
                                        Write(Language.Title);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                <input class=\"form-control\" type=\"text\" data-id=\"tx" +
"tTitle\" name=\"title\" maxlength=\"50\" required />\r\n                <span></spa" +
"n>\r\n            </div>\r\n            <div class=\"new-button-line\">\r\n             " +
"   <button class=\"btn btn-success btn-ico\" data-id=\"btnNew\">\r\n                " +
"    <i class=\"ico-plus\" />\r\n                </button>\r\n                <span clas" +
"s=\"note-for-expression\">");

            
            #line 311 "..\..\Views\Designer\Index.cshtml"
                                    Write(Language.FreeTextMustBeEnclosedInSingleQuotes);

            
            #line default
            #line hidden

// The cases list starts empty. The Otherwise expression sits in its own form and is required, so
// that form's validation covers the fallback expression apart from the individual case lines.
WriteLiteral("</span>\r\n            </div>\r\n            <div class=\"cases-container\">\r\n     " +
"           <ul class=\"cases-list\"></ul>\r\n            </div>\r\n            <fo" +
"rm data-id=\"otherwise-container-form\">\r\n                <div class=\"otherwise-" +
"container\">\r\n                    <span class=\"expression-construct-word\">");

            
            #line 316 "..\..\Views\Designer\Index.cshtml"
                                                     Write(Language.Otherwise);

            
            #line default
            #line hidden

WriteLiteral("</span>\r\n                    <input type=\"text\" class=\"form-control\" data-id=\"ot" +
"herwiseExpression\" name=\"otherwiseExpression\" placeholder=\"");

            
            #line 317 "..\..\Views\Designer\Index.cshtml"
                                                                                               Write(Language.Expression);

            
            #line default
            #line hidden

WriteLiteral("\" required />\r\n                </div>\r\n            </form>\r\n        </div>" +
"\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 16426), Tuple.Create("\"", 16465)
            
            #line 322 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 16434), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 16434), false)
);

WriteLiteral(" id=\"divsColumnValueCheck\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// A column select and an operator select, each with a blank first option and both required. Of the
// two value containers, values-two starts hidden through the hide class, so only one value area
// shows until that class is removed.
WriteLiteral(">\r\n        <div class=\"column-val-check-input-container column-selection\">\r\n  " +
"          <select data-id=\"columnSelection\" required>\r\n                <opti" +
"on></option>\r\n            </select>\r\n        </div>\r\n        <div class=" +
"\"column-val-check-input-container operator-selection\">\r\n            <select" +
" data-id=\"operatorSelection\" required>\r\n                <option></option>\r\n   " +
"         </select>\r\n        </div>\r\n        <div class=\"column-val-check-in" +
"put-container values-one\"></div>\r\n        <div class=\"column-val-check-input-c" +
"ontainer values-two hide\"></div>\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 17120), Tuple.Create("\"", 17159)
            
            #line 333 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 17128), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 17128), false)
);

WriteLiteral(" id=\"liIfThenLine\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// One if/then line: a clear button and a drag handle, an if container left empty for a
// column-value check, and a then expression in its own form. That form's required input is checked
// separately from the other lines.
WriteLiteral(">\r\n\r\n        <li class=\"if-then-line\">\r\n            <div class=\"line-control" +
"s\">\r\n                <button class=\"btn btn-danger btn-ico\" title=\"");

            
            #line 337 "..\..\Views\Designer\Index.cshtml"
                                                           Write(Language.Clear);

            
            #line default
            #line hidden

WriteLiteral("\" data-id=\"btnClearLine\">\r\n                    <i class=\"ico-cross\" />\r" +
"\n                </button>\r\n                <button class=\"btn btn-default bt" +
"n-ico\" title=\"");

            
            #line 340 "..\..\Views\Designer\Index.cshtml"
                                                         Write(Language.Drag);

            
            #line default
            #line hidden

WriteLiteral("\" data-id=\"btnDragHandle\">\r\n                    <i class=\"ico-move\" />\r\n" +
"                </button>\r\n            </div>\r\n            <div class=\"if-cont" +
"ainer\">\r\n                <span class=\"expression-construct-word\">");

            
            #line 344 "..\..\Views\Designer\Index.cshtml"
                                                 Write(Language.If);

            
            #line default
            #line hidden

WriteLiteral("</span>\r\n                <div class=\"column-val-check-container\"></div>\r\n   " +
"         </div>\r\n            <form data-id=\"then-container-form\">\r\n            " +
"    <div class=\"then-container\">\r\n                    <span class=\"expression-c" +
"onstruct-word\">");

            
            #line 348 "..\..\Views\Designer\Index.cshtml"
                                                     Write(Language.Then);

            
            #line default
            #line hidden

WriteLiteral("</span>\r\n                    <input type=\"text\" class=\"form-control\" data-id=\"" +
"thenExpression\" placeholder=\"");

            
            #line 349 "..\..\Views\Designer\Index.cshtml"
                                                                       Write(Language.Expression);

            
            #line default
            #line hidden

WriteLiteral("\" required />\r\n                </div>\r\n            </form>\r\n        </li>" +
"\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 18266), Tuple.Create("\"", 18305)
            
            #line 354 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 18274), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 18274), false)
);

WriteLiteral(" id=\"inputRightHandSideValues\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// A single required input for the value on the right-hand side of a check.
WriteLiteral(">\r\n        <input class=\"form-control\" data-id=\"rightHandSideValuesInput\" req" +
"uired />\r\n    </script>\r\n\r\n    ");

WriteLiteral("\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 18509), Tuple.Create("\"", 18548)
            
            #line 358 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 18517), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 18517), false)
);

WriteLiteral(" id=\"externalLinkRow\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// One row for the external links table. Handlebars escapes name and value before placing them in
// the value attributes, so quotes in a link name do not end the attribute.
WriteLiteral(">\r\n        <tr>\r\n            <td>\r\n                <button class=\"btn btn-" +
"danger btn-ico\" data-id=\"btnClear\" title=\"Clear\">X</button>\r\n            </" +
"td>\r\n            <td>\r\n                <input class=\"form-control\" type=\"text\"" +
" data-id=\"txtName\" value=");

WriteLiteral("\"");
WriteLiteral("{{name}}");
WriteLiteral("\"");

WriteLiteral(" title=\"Name\" placeholder=\"Name\" />\r\n            </td>\r\n            <" +
"td>\r\n                <input class=\"form-control\" type=\"text\" data-id=\"txtLink\" v" +
"alue=");

WriteLiteral("\"");
WriteLiteral("{{value}}");
WriteLiteral("\"");

WriteLiteral(" title=\"Link\" placeholder=\"http://www.example.com\" />\r\n            </" +
"td>\r\n        </tr>\r\n    </script>\r\n\r\n");

});

// The page body begins here, outside any section. It is written where the layout calls RenderBody.
WriteLiteral("\r\n<div");

WriteLiteral(" id=\"view\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" id=\"navPills\"");

WriteLiteral(" class=\"designer-nav\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"designer-nav-left-padding\"");

WriteLiteral("></div>\r\n        <div");

WriteLiteral(" class=\"designer-nav-pills\"");

WriteLiteral(">\r\n            <ul");

WriteLiteral(" class=\"nav nav-pills\"");

WriteLiteral(">\r\n                <li");

// Each pill's data-page-nav value (Design, Build, Versions, ChangeLogs) matches the data-page
// value of one container under pageContainer. Renaming one side without the other leaves a tab
// with no page.
WriteLiteral(" data-page-nav=\"Design\"");

// data-help attributes hold keys such as Designer_DesignTab, which identify the element for help
// lookups. They have no effect on the markup itself.
WriteLiteral(" data-help=\"Designer_DesignTab\"");

WriteLiteral("><a");

WriteLiteral(" href=\"#\"");

WriteLiteral(">");

            
            #line 368 "..\..\Views\Designer\Index.cshtml"
                                                              Write(Language.Design);

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                <li");

WriteLiteral(" data-page-nav=\"Build\"");

WriteLiteral(" data-help=\"Designer_BuildTab\"");

WriteLiteral("><a");

WriteLiteral(" href=\"#\"");

WriteLiteral(">");

            
            #line 369 "..\..\Views\Designer\Index.cshtml"
                                                             Write(Language.Build);

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                <li");

WriteLiteral(" data-page-nav=\"Versions\"");

WriteLiteral(" data-help=\"Designer_VersionsTab\"");

WriteLiteral("><a");

WriteLiteral(" href=\"#\"");

WriteLiteral(">");

            
            #line 370 "..\..\Views\Designer\Index.cshtml"
                                                                   Write(Language.Versions);

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n");

            
            #line 371 "..\..\Views\Designer\Index.cshtml"
                    
            
            #line default
            #line hidden
            
            #line 371 "..\..\Views\Designer\Index.cshtml"
                     // The Change Logs tab is rendered only for IsDorlavex users; the matching
                     // page near the end of the container uses the same condition, so a tab never
                     // appears without its page.
                     if (user.IsDorlavex)
                    {
            
            #line default
            #line hidden
WriteLiteral("                    <li");

WriteLiteral(" data-page-nav=\"ChangeLogs\"");

WriteLiteral(" data-help=\"Designer_ChangeLogsTab\"");

WriteLiteral("><a");

WriteLiteral(" href=\"#\"");

WriteLiteral(">");

            
            #line 372 "..\..\Views\Designer\Index.cshtml"
                                                                                              Write(Language.ChangeLogs);

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n");

            
            #line 373 "..\..\Views\Designer\Index.cshtml"
                    }
            
            #line default
            #line hidden
WriteLiteral("            </ul>\r\n        </div>\r\n        <div");

WriteLiteral(" class=\"designer-nav-right-padding\"");

WriteLiteral("></div>\r\n        <div");

WriteLiteral(" class=\"designer-nav-button-container\"");

WriteLiteral(">\r\n            <a");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnClose\"");

// Url.Action builds the Close link to the Databases action of the Home controller in the
// Administration area. Routing produces the path, so route changes are picked up without editing
// this view.
WriteAttribute("href", Tuple.Create(" href=\"", 20096), Tuple.Create("\"", 20168)
            
            #line 377 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 20103), Tuple.Create<System.Object, System.Int32>(Url.Action("Databases", "Home", new { area = "Administration"})
, 20103), false)
);

WriteLiteral(">");

            
            #line 377 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                               Write(Language.Close);

            
            #line default
            #line hidden

WriteLiteral("</a>\r\n            <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(" id=\"saveOptionsMenuGroup\"");

// Save is a dropdown rather than a direct button. The menu holds a disabled no-changes entry and
// the two save choices.
WriteLiteral(">\r\n                <button");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-primary dropdown-toggle dropdown-toggle-split\"");

WriteLiteral(" data-toggle=\"dropdown\"");

WriteLiteral(" id=\"btnSaveOptionsMenu\"");

WriteLiteral(" data-id=\"saveOptionsMenu\"");

WriteLiteral(">");

            
            #line 378 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                         Write(Language.Save);

            
            #line default
            #line hidden

WriteLiteral("&nbsp;<span");

WriteLiteral(" class=\"caret\"");

WriteLiteral("></span></button>\r\n                <ul");

WriteLiteral(" class=\"dropdown-menu dropdown-menu-right\"");

WriteLiteral(">\r\n                    <li");

// The no-changes entry carries the disabled class from the start, so it is shown as inactive
// rather than as a choice.
WriteLiteral(" class=\"noChangesToSave disabled\"");

WriteLiteral("><a>");

            
            #line 380 "..\..\Views\Designer\Index.cshtml"
                                                                       Write(Language.NoChangesToSave);

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                    <li");

WriteLiteral(" class=\"saveBtnGroup\"");

// The two save entries share the saveBtnGroup class and differ in data-value (Save or
// SaveWithComment), which tells the chosen action apart.
WriteLiteral(" data-value=\"Save\"");

WriteLiteral(" id=\"btnSaveNoComment\"");

WriteLiteral(" data-id=\"saveNoComment\"");

WriteLiteral("><a>");

            
            #line 381 "..\..\Views\Designer\Index.cshtml"
                                                                      Write(Language.Save);

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                    <li");

WriteLiteral(" class=\"saveBtnGroup\"");

WriteLiteral(" data-value=\"SaveWithComment\"");

WriteLiteral(" id=\"btnSaveWithComment\"");

WriteLiteral(" data-id=\"saveWithComment\"");

WriteLiteral("><a>");

            
            #line 382 "..\..\Views\Designer\Index.cshtml"
                                                                                 Write(Language.CommentSave);

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                </ul>\r\n            </div>\r\n        </div>\r\n       " +
" <div");

WriteLiteral(" class=\"designer-nav-options\"");

WriteLiteral(">\r\n            <a");

WriteLiteral(" data-id=\"Options\"");

WriteLiteral(" href=\"#\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-settings\"");

WriteLiteral("></i></a>\r\n        </div>\r\n    </div>\r\n\r\n    <div");

WriteLiteral(" id=\"pageContainer\"");

WriteLiteral(">\r\n        <div");

// The Design page places the dimension panel on the left and a right-hand group holding the
// properties, measures and date panels, with the mapping panel below.
WriteLiteral(" data-page=\"Design\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" id=\"divDimension\"");

WriteLiteral(" class=\"mapping-target-panel dimension-panel\"");

WriteLiteral(">\r\n                <h4");

WriteLiteral(" class=\"text-center\"");

WriteLiteral(">");

            
            #line 393 "..\..\Views\Designer\Index.cshtml"
                                        Write(Language.Dimensions);

            
            #line default
            #line hidden

WriteLiteral("</h4>\r\n                <div");

WriteLiteral(" id=\"dimensionContainer\"");

WriteLiteral(">\r\n                </div>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"designer-panel-group right-panels\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"designer-panel-group right-top-panels\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" id=\"divProperty\"");

WriteLiteral(" class=\"mapping-target-panel property-panel\"");

WriteLiteral(">\r\n                        <h4");

WriteLiteral(" class=\"text-center\"");

WriteLiteral(">");

            
            #line 402 "..\..\Views\Designer\Index.cshtml"
                                            Write(Language.Properties);

            
            #line default
            #line hidden

WriteLiteral("</h4>\r\n                        <div");

WriteLiteral(" id=\"divStreamProperties\"");

WriteLiteral(">\r\n                            <table");

WriteLiteral(" id=\"tblProperties\"");

WriteLiteral(" class=\"panel-items-table\"");

WriteLiteral("></table>\r\n                        </div>\r\n                        <div");

WriteLiteral(" id=\"divDimensionProperties\"");

// The stream and dimension property tables sit side by side. The dimension one starts hidden
// through the hide class, so the stream properties show first.
WriteLiteral(" class=\"hide\"");

WriteLiteral(">\r\n                            <table");

WriteLiteral(" id=\"tblDimensionProperties\"");

WriteLiteral(" class=\"panel-items-table\"");

WriteLiteral("></table>\r\n                        </div>\r\n                    </div>\r\n      " +
"              <div");

WriteLiteral(" id=\"divMeasure\"");

WriteLiteral(" class=\"mapping-target-panel measure-panel\"");

WriteLiteral(">\r\n\r\n                        <h4");

WriteLiteral(" class=\"text-center\"");

WriteLiteral(">");

            
            #line 411 "..\..\Views\Designer\Index.cshtml"
                                        Write(Language.Measures);

            
            #line default
            #line hidden

WriteLiteral(" <button");

WriteLiteral(" class=\"btn btn-success btn-ico\"");

WriteLiteral(" data-id=\"btnNew\"");

WriteLiteral(" aria-expanded=\"false\"");

// The new-measure button's title comes from WriteAttribute with the localized AddCalculatedMeasure
// text, HTML-encoded like the nonce values.
WriteLiteral(" data-help=\"Designer_NewMeasure\"");

WriteAttribute("title", Tuple.Create(" title=\"", 22421), Tuple.Create("\"", 22459)
            
            #line 411 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 22429), Tuple.Create<System.Object, System.Int32>(Language.AddCalculatedMeasure
, 22429), false)
);

WriteLiteral("><i");

WriteLiteral(" class=\"ico-plus\"");

WriteLiteral("></i></button></h4>\r\n                        <table");

WriteLiteral(" id=\"tblMeasures\"");

WriteLiteral(" class=\"panel-items-table\"");

WriteLiteral(">\r\n                            <tbody></tbody>\r\n                        </tabl" +
"e>\r\n                    </div>\r\n                    <div");

WriteLiteral(" id=\"divDate\"");

WriteLiteral(" class=\"mapping-target-panel date-panel\"");

WriteLiteral(">\r\n                        <h4");

WriteLiteral(" class=\"text-center\"");

WriteLiteral(">");

            
            #line 418 "..\..\Views\Designer\Index.cshtml"
                                        Write(Language.Date);

            
            #line default
            #line hidden

WriteLiteral(" <i");

WriteLiteral(" class=\"ico-edit period-type-edit\"");

WriteLiteral("></i></h4>\r\n                        <table");

WriteLiteral(" id=\"tblDate\"");

WriteLiteral(" class=\"panel-items-table\"");

WriteLiteral(">\r\n                            <tbody></tbody>\r\n                        </tabl" +
"e>\r\n                        <div");

// The two radio inputs share the name rollingHistoryToggle, so the browser lets at most one be
// checked. Neither has checked set here, so the page loads with both clear.
WriteLiteral(" class=\"rollingHistory\"");

WriteLiteral(" id=\"rollingHistoryCheckboxAndLabel\"");

WriteLiteral(">\r\n");

WriteLiteral("                            ");

            
            #line 423 "..\..\Views\Designer\Index.cshtml"
                       Write(Language.OnEachBuildIncludeDataFrom);

            
            #line default
            #line hidden

WriteLiteral("\r\n                            <span>\r\n                                <input" +
"");

WriteLiteral(" type=\"radio\"");

WriteLiteral(" name=\"rollingHistoryToggle\"");

WriteLiteral(" id=\"rollingHistoryOff\"");

WriteLiteral(" />\r\n                                <label");

WriteLiteral(" class=\"rolling-history-radio-button-label\"");

WriteLiteral(" for=\"rollingHistoryOff\"");

WriteLiteral(">");

            
            #line 425 "..\..\Views\Designer\Index.cshtml"
                                                                                                               Write(Language.AllTime);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                            </span>\r\n                            <span");

WriteLiteral(" id=\"all-time-rolling-history-subtext\"");

WriteLiteral(">");

            
            #line 427 "..\..\Views\Designer\Index.cshtml"
                                                                 Write(Language.IncludingAllDataMayAffectPerformance);

            
            #line default
            #line hidden

WriteLiteral("</span>\r\n                            <span>\r\n                                <input" +
"");

WriteLiteral(" type=\"radio\"");

WriteLiteral(" name=\"rollingHistoryToggle\"");

WriteLiteral(" id=\"rollingHistoryOn\"");

WriteLiteral(" />\r\n                                <label");

WriteLiteral(" class=\"rolling-history-radio-button-label\"");

WriteLiteral(" for=\"rollingHistoryOn\"");

WriteLiteral(">");

            
            #line 429 "..\..\Views\Designer\Index.cshtml"
                                                                                                        Write(Language.ThePast);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                            </span>\r\n                        </di" +
"v>\r\n                        <div");

WriteLiteral(" class=\"rollingHistory\"");

WriteLiteral(" id=\"rollingHistoryControls\"");

WriteLiteral(">\r\n                            <div");

WriteLiteral(" class=\"option-input-container form-group\"");

WriteLiteral(" data-id=\"divHistoricalInput\"");

WriteLiteral(">\r\n                                <input");

WriteLiteral(" type=\"text\"");

// maxlength="2" limits the duration to two characters, so at most 99 can be typed. The field is
// plain text, so the browser does not check that it is a number.
WriteLiteral(" maxlength=\"2\"");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" data-id=\"rollingHistoryDuration\"");

WriteLiteral(">\r\n                            </div>\r\n                            <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                <span");

WriteLiteral(" class=\"control-group\"");

WriteLiteral(">\r\n                                    <select");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" data-id=\"rollingHistoryType\"");

WriteLiteral(">\r\n                                        <option");

WriteLiteral(" class=\"form-control\"");

// Each option value is the enum member converted with Convert.ToInt32, so the select submits the
// member's integer value and shows the localized Months or Years label.
WriteAttribute("value", Tuple.Create(" value=\"", 24590), Tuple.Create("\"", 24670)
            
            #line 442 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 24598), Tuple.Create<System.Object, System.Int32>(Convert.ToInt32(Project.RollingHistoryTypes.Month)
, 24598), false)
);

WriteLiteral(">");

            
            #line 442 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                                                                                    Write(Language.Months);

            
            #line default
            #line hidden

WriteLiteral("</option>\r\n                                        <option");

WriteLiteral(" class=\"form-control\"");

WriteAttribute("value", Tuple.Create(" value=\"", 24767), Tuple.Create("\"", 24846)
            
            #line 443 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 24775), Tuple.Create<System.Object, System.Int32>(Convert.ToInt32(Project.RollingHistoryTypes.Year)
, 24775), false)
);

WriteLiteral(">");

            
            #line 443 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                                                                                                     Write(Language.Years);

            
            #line default
            #line hidden

WriteLiteral("</option>\r\n                                    </select>\r\n                 " +
"               </span>\r\n                            </div>\r\n                 " +
"       </div>\r\n                    </div>\r\n                </div>\r\n            " +
"    <div");

// The mapping panel holds two alternate containers. Stream mapping shows first, and dimension
// mapping starts hidden through the hide class.
WriteLiteral(" id=\"divMapping\"");

WriteLiteral(" class=\"mapping-panel\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" id=\"divStreamMapping\"");

WriteLiteral(" class=\"mapping-content-container\"");

WriteLiteral(">\r\n                        <ul");

WriteLiteral(" id=\"mappingTabNav\"");

WriteLiteral(" class=\"nav nav-tabs\"");

WriteLiteral(">\r\n                            <li");

// The tab strip starts with only the New Stream placeholder. mappingTabDivs begins empty as well.
WriteLiteral(" id=\"addnewStreamLi\"");

WriteLiteral("><a");

WriteLiteral(" href=\"#\"");

WriteLiteral(" id=\"newStreamTab\"");

WriteLiteral(" class=\"addPlaceholder\"");

WriteLiteral(">");

            
            #line 451 "..\..\Views\Designer\Index.cshtml"
                                                                                 Write(Language.NewStream);

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                        </ul>\r\n                        <div");

WriteLiteral(" id=\"mappingTabDivs\"");

WriteLiteral(" class=\"tab-content\"");

WriteLiteral(">\r\n                        </div>\r\n                    </div>\r\n          " +
"          <div");

WriteLiteral(" id=\"divDimensionMapping\"");

WriteLiteral(" class=\"hide mapping-content-container\"");

WriteLiteral(">\r\n                    </div>\r\n                </div>\r\n            </" +
"div>\r\n        </div>\r\n        <div");

WriteLiteral(" data-page=\"Build\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" id=\"divBuild\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"btn-strip\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"left-buttons\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(">\r\n                            <button");

// Each data-*-text attribute joins a localized word and "...". A resource of "Queued" gives
// data-queued-text="Queued...". These four texts are kept on the button so that it can show each
// build state.
WriteLiteral(" id=\"btnBuild\"");

WriteLiteral(" data-submitting-text=\"");

            
            #line 471 "..\..\Views\Designer\Index.cshtml"
                                     Write(Language.Submitting);

            
            #line default
            #line hidden

WriteLiteral("...\"");

WriteLiteral(" data-queued-text=\"");

            
            #line 471 "..\..\Views\Designer\Index.cshtml"
                                                                                   Write(Language.Queued);

            
            #line default
            #line hidden

WriteLiteral("...\"");

WriteLiteral(" data-building-text=\"");

            
            #line 471 "..\..\Views\Designer\Index.cshtml"
                                                                                                                     Write(Language.Building);

            
            #line default
            #line hidden

WriteLiteral("...\"");

WriteLiteral(" data-cancelling-text=\"");

            
            #line 471 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                                                 Write(Language.Cancelling);

            
            #line default
            #line hidden

WriteLiteral("...\"");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-help=\"Designer_Build_BuildButton\"");

WriteLiteral(">");

            
            #line 471 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                                                                                                                                                      Write(Language.Build);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                            <button");

WriteLiteral(" id=\"buildOptionsMenu\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-default left dropdown-toggle dropdown-toggle-split\"");

WriteLiteral(" data-toggle=\"dropdown\"");

WriteLiteral("><span");

WriteLiteral(" class=\"caret\"");

WriteLiteral("></span></button>\r\n                            <ul");

WriteLiteral(" class=\"dropdown-menu\"");

WriteLiteral(">\r\n                                <li");

// The Build dropdown holds one entry, BuildWithWarnings. Its label pairs the localized
// include-warnings text with an italic not-recommended note.
WriteLiteral(" id=\"buildWithWarningsItem\"");

WriteLiteral(" data-value=\"BuildWithWarnings\"");

WriteLiteral(" data-help=\"Designer_Build_BuildWithWarnings\"");

WriteLiteral("><a>");

            
            #line 474 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                   Write(Language.IncludeDataConversionWarnings);

            
            #line default
            #line hidden

WriteLiteral("<br /><i>");

            
            #line 474 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                     Write(Language.NotRecommended);

            
            #line default
            #line hidden

WriteLiteral("</i></a></li>\r\n                            </ul>\r\n                        </" +
"div>\r\n                        <button");

WriteLiteral(" class=\"btn btn-default left\"");

WriteLiteral(" id=\"btnCancel\"");

WriteLiteral(">");

            
            #line 476 "..\..\Views\Designer\Index.cshtml"
                                                                  Write(Language.Cancel);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-default left\"");

WriteLiteral(" id=\"btnSchedule\"");

WriteLiteral(">");

            
            #line 477 "..\..\Views\Designer\Index.cshtml"
                                                             Write(Language.Schedule);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                    </div>\r\n                    <div");

WriteLiteral(" class=\"right-buttons\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" id=\"btnOpen\"");

WriteLiteral(" class=\"btn btn-default right\"");

WriteLiteral(" data-help=\"Designer_Build_OpenButton\"");

WriteLiteral(">");

            
            #line 479 "..\..\Views\Designer\Index.cshtml"
                                                                  Write(Language.Open);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                    </div>\r\n                </div>\r\n            " +
"    <div");

WriteLiteral(" class=\"logs-and-progress-container\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"progress\"");

WriteLiteral(">\r\n                        <div");

// The progress bar starts at width 0 with aria-valuenow 0 on a 0 to 100 scale. These values set
// how it looks before any build progress is known.
WriteLiteral(" class=\"progress-bar progress-bar-striped active\"");

WriteLiteral(" role=\"progressbar\"");

WriteLiteral(" aria-valuenow=\"0\"");

WriteLiteral(" aria-valuemin=\"0\"");

WriteLiteral(" aria-valuemax=\"100\"");

WriteLiteral(" style=\"width: 0;\"");

WriteLiteral(">\r\n                        </div>\r\n                    </div>\r\n                " +
"    <div");

WriteLiteral(" class=\"build-logs-heading\"");

WriteLiteral(">\r\n                        <h3");

WriteLiteral(" data-help=\"Designer_Build_Logs\"");

WriteLiteral(">");

            
            #line 487 "..\..\Views\Designer\Index.cshtml"
                                             Write(Language.Logs);

            
            #line default
            #line hidden

WriteLiteral("</h3> <a");

WriteLiteral(" href=\"#\"");

WriteLiteral(" id=\"aShowAllLogs\"");

WriteLiteral(">");

            
            #line 487 "..\..\Views\Designer\Index.cshtml"
                                                                                    Write(Language.ShowDetail);

            
            #line default
            #line hidden

WriteLiteral("</a>\r\n                    </div>\r\n                    <div");

WriteLiteral(" class=\"build-logs-container\"");

WriteLiteral(">\r\n                        <div");

// The build log table starts empty. The Show Detail link above it is a plain anchor with href="#".
WriteLiteral(" id=\"buildLogsTable\"");

WriteLiteral("></div>\r\n                    </div>\r\n                </div>\r\n          " +
"  </div>\r\n        </div>\r\n        <div");

// The Versions page. The Copy button is always written, and the optional New button before it
// follows the existing guard. The grid div starts with the loading-overlay class.
WriteLiteral(" data-page=\"Versions\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" id=\"divVersions\"");

WriteLiteral(">\r\n");

            
            #line 492 "..\..\Views\Designer\Index.cshtml"
                    
            
            #line default
            #line hidden
            
            #line 492 "..\..\Views\Designer\Index.cshtml"
                     // New version is offered only to IsDorlavex users, while Copy is open to
                     // everyone who can open the page.
                     if (user.IsDorlavex)
                    {
            
            #line default
            #line hidden
WriteLiteral("                    <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnNewVersion\"");

WriteLiteral(">");

            
            #line 493 "..\..\Views\Designer\Index.cshtml"
                                                                        Write(Language.New);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n");

            
            #line 494 "..\..\Views\Designer\Index.cshtml"
                    }
            
            #line default
            #line hidden
WriteLiteral("                <button");

WriteLiteral(" data-id=\"btnCopyDesign\"");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-help=\"Designer_CopyDesignButton\"");

WriteLiteral(">");

            
            #line 495 "..\..\Views\Designer\Index.cshtml"
                                                                                                                               Write(Language.Copy);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                <div");

WriteLiteral(" data-id=\"grid\"");

WriteLiteral(" class=\"loading-overlay fill\"");

WriteLiteral("></div>\r\n            </div>\r\n        </div>\r\n");

            
            #line 498 "..\..\Views\Designer\Index.cshtml"
        
            
            #line default
            #line hidden
            
            #line 498 "..\..\Views\Designer\Index.cshtml"
         if (user.IsDorlavex)
        {
            
            #line default
            #line hidden
WriteLiteral("            <div");

WriteLiteral(" data-page=\"ChangeLogs\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" id=\"divChangeLogs\"");

WriteLiteral(">\r\n                    <button");

WriteLiteral(" class=\"btn btn-default left\"");

WriteLiteral(" data-id=\"btnRefresh\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-refresh\"");

WriteLiteral("></i></button>\r\n                    <div");

WriteLiteral(" class=\"fill loading-overlay js-grid\"");

WriteLiteral(" data-id=\"grid\"");

WriteLiteral("></div>\r\n                </div>\r\n            </div>\r\n");

            
            #line 504 "..\..\Views\Designer\Index.cshtml"
        }
            
            #line default
            #line hidden
// The side item panel holds a resizer, a trigger with arrow and pin icons, and the content area.
// It sits inside #view but outside pageContainer, so switching pages does not remove it.
WriteLiteral("    </div>\r\n    <div");

WriteLiteral(" id=\"itemPanel\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" id=\"resizer\"");

WriteLiteral("><div");

WriteLiteral(" class=\"resizer-highlight\"");

WriteLiteral("></div></div>\r\n        <div");

WriteLiteral(" id=\"itemPanelTrigger\"");

WriteLiteral(">\r\n            <i");

WriteLiteral(" class=\"ico-arrow-left ico16\"");

WriteLiteral(" data-id=\"itemPanelArrow\"");

WriteLiteral("></i>\r\n            <i");

WriteLiteral(" class=\"ico-pushpin right ico12\"");

WriteLiteral(" data-id=\"itemPanelPin\"");

WriteLiteral("></i>\r\n        </div>\r\n        <div");

WriteLiteral(" id=\"itemsPanelContent\"");

WriteLiteral(">\r\n            <div");

// Upload and Refresh are written for every user; the Sync button after them depends on the guard
// below.
WriteLiteral(" class=\"btn-group sidePanelButtons\"");

WriteLiteral(">\r\n                <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnUpload\"");

WriteLiteral(" data-help=\"Designer_Upload\"");

WriteLiteral(">");

            
            #line 513 "..\..\Views\Designer\Index.cshtml"
                                                            Write(Language.Upload);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnRefreshSources\"");

WriteLiteral(">");

            
            #line 514 "..\..\Views\Designer\Index.cshtml"
                                                                                 Write(Language.Refresh);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n");

            
            #line 515 "..\..\Views\Designer\Index.cshtml"
                
            
            #line default
            #line hidden
            
            #line 515 "..\..\Views\Designer\Index.cshtml"
                 if (user.CanAdminister("Sync"))
                {
            
            #line default
            #line hidden
WriteLiteral("                    <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnSync\"");

WriteLiteral(">");

            
            #line 516 "..\..\Views\Designer\Index.cshtml"
                                                     Write(Language.Sync);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n");

            
            #line 517 "..\..\Views\Designer\Index.cshtml"
                }
            
            #line default
            #line hidden
WriteLiteral("            </div>\r\n            <div");

// The data item list starts as an empty ul.
WriteLiteral(" id=\"dataItemsList\"");

WriteLiteral(">\r\n                <ul");

WriteLiteral(" id=\"listDataItems\"");

WriteLiteral("></ul>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n");

// The dialogs section is a second deferred lambda. It captures financialStatementsIsEnabled and
// Model from the top of Execute, so the values read at the start still hold when the layout runs
// it.
DefineSection("dialogs", () => {

WriteLiteral("\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 29976), Tuple.Create("\"", 30015)
            
            #line 526 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 29984), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 29984), false)
);

WriteLiteral("id=\"designerMappingsNavigatorDialogBody\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

// Two independent blocks, each guarded by its own #if. Data can show the streams list, the
// dimension items, both or neither. An empty array counts as false in Handlebars #if, so an empty
// streams list writes nothing.
WriteLiteral(">\r\n        ");

WriteLiteral("{{");
WriteLiteral("#if streams");
WriteLiteral("}}");

WriteLiteral("\r\n        <div id=\"streams-list\">\r\n            ");

WriteLiteral("{{");
WriteLiteral("#each streams");
WriteLiteral("}}");

// Every stream gets a leading hr and a heading with its title. Its streamDataItems are listed
// underneath, each marked with data-data-item-id.
WriteLiteral("\r\n            <hr />\r\n            <div class=\"stream\" data-stream-id=");

WriteLiteral("\"");
WriteLiteral("{{ id }}");
WriteLiteral("\"");

WriteLiteral(">\r\n                <h4 class=\"stream-heading\">");

WriteLiteral("{{ title }}");

WriteLiteral("</h4>\r\n                <div class=\"data-items-list\">\r\n                    ");

WriteLiteral("{{");
WriteLiteral("#each streamDataItems");
WriteLiteral("}}");

WriteLiteral("\r\n                    <div class=\"data-item\" data-data-item-id=");

WriteLiteral("\"");
WriteLiteral("{{ id }}");
WriteLiteral("\"");

WriteLiteral(">\r\n                        <p class=\"data-item-name\">");

WriteLiteral("{{ name }}");

WriteLiteral("</p>\r\n                    </div>\r\n                    ");

WriteLiteral("{{");
WriteLiteral("/each");
WriteLiteral("}}");

WriteLiteral("\r\n                </div>\r\n            </div>\r\n            ");

WriteLiteral("{{");
WriteLiteral("/each");
WriteLiteral("}}");

WriteLiteral("\r\n        </div>\r\n        ");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral("\r\n        ");

WriteLiteral("{{");
WriteLiteral("#if dimensionDataItems");
WriteLiteral("}}");

WriteLiteral("\r\n        <div class=\"data-items-list\">\r\n            ");

WriteLiteral("{{");
WriteLiteral("#each dimensionDataItems");
WriteLiteral("}}");

WriteLiteral("\r\n            <div class=\"data-item\" data-data-item-id=");

WriteLiteral("\"");
WriteLiteral("{{ id }}");
WriteLiteral("\"");

WriteLiteral(">\r\n                <p class=\"data-item-name\">");

WriteLiteral("{{ name }}");

WriteLiteral("</p>\r\n            </div>\r\n            ");

WriteLiteral("{{");
WriteLiteral("/each");
WriteLiteral("}}");

WriteLiteral("\r\n        </div>\r\n        ");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral("\r\n    </script>\r\n\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 31061), Tuple.Create("\"", 31100)
            
            #line 557 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 31069), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
            
            #line default
            #line hidden
, 31069), false)
);

WriteLiteral("id=\"designerProjectOptionsDialogBody\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

WriteLiteral(">\r\n        ");

// The suppress-empty checkbox is written only when isFinance is falsy, so finance databases never
// get this option in the dialog.
WriteLiteral("{{");
WriteLiteral("#unless isFinance");
WriteLiteral("}}");

WriteLiteral("\r\n        <div class=\"checkbox\">\r\n            <label>\r\n                <input" +
" type=\"checkbox\" name=\"SuppressEmptyDimensionsAndStreams\" data-boolean data-id=" +
"\"chkSuppressEmptyDimensionsAndStreams\" />\r\n");

WriteLiteral("                ");

            
            #line 560 "..\..\Views\Designer\Index.cshtml"
           Write(Language.SuppressEmptyDimensionsAndStreams);

            
            #line default
            #line hidden

WriteLiteral("\r\n            </label>\r\n        </div>\r\n        ");

WriteLiteral("{{");
WriteLiteral("/unless");
WriteLiteral("}}");

WriteLiteral("\r\n        ");

WriteLiteral("{{");
// and is not a Handlebars built-in, so compiling this template needs a helper registered under
// that name. The block is meant to show the Indexing select only when both isSuperUser and
// isOnPremise are true.
WriteLiteral("#and isSuperUser isOnPremise");
WriteLiteral("}}");

WriteLiteral("\r\n        <div>\r\n            <h4>");

            
            #line 565 "..\..\Views\Designer\Index.cshtml"
           Write(Language.Indexing);

            
            #line default
            #line hidden

WriteLiteral("</h4>\r\n            <div class=\"form-group col-xs-4 col-md-4\">\r\n                <" +
"label for=\"indexingType\">");

            
            #line 567 "..\..\Views\Designer\Index.cshtml"
                                     Write(Language.Type);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                <div class=\"control-group\">\r\n                    <" +
"select class=\"form-control\" data-id=\"indexingType\">\r\n                       " +
" ");

WriteLiteral("{{");
WriteLiteral("#each indexingTypes");
WriteLiteral("}}");

WriteLiteral("\r\n                        <option class=\"form-control\" value=");

WriteLiteral("\"");
WriteLiteral("{{value}}");
WriteLiteral("\"");

WriteLiteral(">");

WriteLiteral("{{title}}");

WriteLiteral("</option>\r\n                        ");

WriteLiteral("{{");
WriteLiteral("/each");
WriteLiteral("}}");

WriteLiteral("\r\n                    </select>\r\n                </div>\r\n            " +
"</div>\r\n        </div>\r\n        ");

WriteLiteral("{{");
WriteLiteral("/and");
WriteLiteral("}}");

WriteLiteral("\r\n        ");

// Materialization shows when isSuperUser is true and isOnPremise is false. Taken with the Indexing
// block, a super user sees exactly one of the two selects (Indexing on premise, Materialization
// otherwise), and any other user sees neither.
WriteLiteral("{{");
WriteLiteral("#if isSuperUser");
WriteLiteral("}}");

WriteLiteral("");

WriteLiteral("{{");
WriteLiteral("#unless isOnPremise");
WriteLiteral("}}");

WriteLiteral("\r\n        <div>\r\n            <h4>");

            
            #line 582 "..\..\Views\Designer\Index.cshtml"
           Write(Language.MaterializationStrategy);

            
            #line default
            #line hidden

WriteLiteral("</h4>\r\n            <div class=\"form-group col-xs-4 col-md-4\">\r\n                <" +
"label for=\"materializationStrategy\">");

            
            #line 584 "..\..\Views\Designer\Index.cshtml"
                                                         Write(Language.Type);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                <div class=\"control-group\">\r\n                    <" +
"select class=\"form-control\" data-id=\"materializationStrategy\">\r\n             " +
"           ");

WriteLiteral("{{");
WriteLiteral("#each materializationStrategies");
WriteLiteral("}}");

WriteLiteral("\r\n                        <option class=\"form-control\" value=");

WriteLiteral("\"");
WriteLiteral("{{value}}");
WriteLiteral("\"");

WriteLiteral(">");

WriteLiteral("{{title}}");

WriteLiteral("</option>\r\n                        ");

WriteLiteral("{{");
WriteLiteral("/each");
WriteLiteral("}}");

WriteLiteral("\r\n                    </select>\r\n                </div>\r\n            " +
"</div>\r\n        </div>\r\n        ");

WriteLiteral("{{");
WriteLiteral("/unless");
WriteLiteral("}}");

WriteLiteral("");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

// The Synonyms heading and its three inputs sit outside every block helper, so every user sees
// them. Each label joins the ActivityFilter text with Activity, NoActivity or All, separated by "
// - ".
WriteLiteral("\r\n       <h4>");

            
            #line 598 "..\..\Views\Designer\Index.cshtml"
      Write(Language.Synonyms);

            
            #line default
            #line hidden

WriteLiteral("</h4>\r\n        <form class=\"\">\r\n            <div class=\"form-group col-xs-4 c" +
"ol-md-4\">\r\n                <label for=\"salesSynonym\">");

            
            #line 600 "..\..\Views\Designer\Index.cshtml"
                                    Write(Language.ActivityFilter);

            
            #line default
            #line hidden

WriteLiteral(" - ");

            
            #line 600 "..\..\Views\Designer\Index.cshtml"
                                                                 Write(Language.Activity);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                <input type=\"text\" class=\"form-control\" id=\"salesSynon" +
"ym\" data-id=\"salesSynonym\">\r\n            </div>\r\n            <div class=\"form-g" +
"roup col-xs-4 col-md-4\">\r\n                <label for=\"noSalesSynonym\">");

            
            #line 603 "..\..\Views\Designer\Index.cshtml"
                                      Write(Language.ActivityFilter);

            
            #line default
            #line hidden

WriteLiteral(" - ");

            
            #line 603 "..\..\Views\Designer\Index.cshtml"
                                                                   Write(Language.NoActivity);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                <input type=\"text\" class=\"form-control\" id=\"noSalesSy" +
"nonym\" data-id=\"noSalesSynonym\">\r\n            </div>\r\n            <div class=" +
"\"form-group col-xs-4 col-md-4\">\r\n                <label for=\"opportunitiesSyno" +
"nym\">");

            
            #line 606 "..\..\Views\Designer\Index.cshtml"
                                      Write(Language.ActivityFilter);

            
            #line default
            #line hidden

WriteLiteral(" - ");

            
            #line 606 "..\..\Views\Designer\Index.cshtml"
                                                                   Write(Language.All);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                <input type=\"text\" class=\"form-control\" id=\"opportun" +
"itiesSynonym\" data-id=\"opportunitiesSynonym\">\r\n            </div>\r\n            " +
"");

// The retained earnings code field is written only for finance databases where
// isRetainedEarningsEnabled is falsy. Once that flag is set, the field is dropped from the dialog.
WriteLiteral("{{");
WriteLiteral("#if isFinance");
WriteLiteral("}}");

WriteLiteral("\r\n                ");

WriteLiteral("{{");
WriteLiteral("#unless isRetainedEarningsEnabled");
WriteLiteral("}}");

WriteLiteral("\r\n            <div>\r\n                <h4>");

            
            #line 609 "..\..\Views\Designer\Index.cshtml"
               Write(Language.Finance);

            
            #line default
            #line hidden

WriteLiteral("</h4>\r\n                <div class=\"form-group col-xs-4 col-md-4\">\r\n               " +
"     <label for=\"retainedEarningsCode\">");

            
            #line 611 "..\..\Views\Designer\Index.cshtml"
                                                 Write(Language.RetainedEarningsCode);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                    <input type=\"text\" class=\"form-control\" id=\"retai" +
"nedEarningsCode\" data-id=\"retainedEarningsCode\">\r\n                </div>\r\n    " +
"        </div>\r\n                ");

WriteLiteral("{{");
WriteLiteral("/unless");
WriteLiteral("}}");

WriteLiteral("\r\n            ");

WriteLiteral("{{");
WriteLiteral("/if");
WriteLiteral("}}");

WriteLiteral("\r\n        </form>\r\n    </script>\r\n\r\n    <div");

// The filter dialog. Its body holds a New button and one column-line row kept as a pattern, which
// data-template marks.
WriteLiteral(" id=\"dgFilter\"");

WriteLiteral(" class=\"modal dorlavex-dialog\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"modal-dialog\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"modal-content\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"modal-header\"");

WriteLiteral(">\r\n                    <h4");

WriteLiteral(" class=\"modal-title\"");

WriteLiteral(" data-id=\"title\"");

WriteLiteral(">");

            
            #line 621 "..\..\Views\Designer\Index.cshtml"
                                                  Write(Language.Filters);

            
            #line default
            #line hidden

WriteLiteral("</h4>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"modal-body noselect\"");

WriteLiteral(">\r\n                    <div>\r\n                        <button");

WriteLiteral(" class=\"btn btn-success btn-ico\"");

WriteLiteral(" data-id=\"btnNew\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-plus\"");

WriteLiteral("></i></button>\r\n                    </div>\r\n                    <div");

// The data-template="column-line" marker identifies this row as the pattern for filter lines,
// apart from any real lines added later.
WriteLiteral(" data-template=\"column-line\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"column-line\"");

WriteLiteral(">\r\n                            <button");

WriteLiteral(" class=\"btn btn-danger btn-ico\"");

WriteAttribute("title", Tuple.Create(" title=\"", 34968), Tuple.Create("\"", 34991)
            
            #line 625 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 34976), Tuple.Create<System.Object, System.Int32>(Language.Clear
, 34976), false)
);

WriteLiteral(" data-id=\"btnClear\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-cross\"");

WriteLiteral("></i></button>\r\n                            <select");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" data-id=\"selectColumn\"");

// The column select starts with one placeholder option whose data-value is "Column". Its
// data-type-id of default marks it before any real column is chosen.
WriteLiteral(" data-type-id=\"default\"");

WriteLiteral(">\r\n                                <option");

WriteLiteral(" data-value=\"Column\"");

WriteLiteral(">");

            
            #line 627 "..\..\Views\Designer\Index.cshtml"
                                                                                                   Write(Language.Column);

            
            #line default
            #line hidden

WriteLiteral("</option>\r\n                            </select>\r\n                            <se" +
"lect");

WriteLiteral(" class=\"form-control\"");

// data-value holds fixed operator keys such as EqualTo or Between, and the option text is
// localized. The keys stay the same in every language, while the labels change.
WriteLiteral(" data-id=\"selectType\"");

WriteLiteral(">\r\n                                <option");

WriteLiteral(" data-value=\"Type\"");

WriteLiteral(">");

            
            #line 629 "..\..\Views\Designer\Index.cshtml"
                                                                                               Write(Language.Type);

            
            #line default
            #line hidden

WriteLiteral("</option>\r\n                                <option");

WriteLiteral(" data-value=\"EqualTo\"");

WriteLiteral(">");

            
            #line 630 "..\..\Views\Designer\Index.cshtml"
                                                                                                  Write(Language.EqualTo);

            
            #line default
            #line hidden

WriteLiteral("</option>\r\n                                <option");

WriteLiteral(" data-value=\"NotEqualTo\"");

WriteLiteral(">");

            
            #line 631 "..\..\Views\Designer\Index.cshtml"
                                                                                                      Write(Language.NotEqualTo);

            
            #line default
            #line hidden

WriteLiteral("</option>\r\n                                <option");

WriteLiteral(" data-value=\"GreaterThan\"");

WriteLiteral(">");

            
            #line 632 "..\..\Views\Designer\Index.cshtml"
                                                                                                       Write(Language.GreaterThan);

            
            #line default
            #line hidden

WriteLiteral("</option>\r\n                                <option");

WriteLiteral(" data-value=\"LessThan\"");

WriteLiteral(">");

            
            #line 633 "..\..\Views\Designer\Index.cshtml"
                                                                                                    Write(Language.LessThan);

            
            #line default
            #line hidden

WriteLiteral("</option>\r\n                                <option");

WriteLiteral(" data-value=\"Between\"");

WriteLiteral(">");

            
            #line 634 "..\..\Views\Designer\Index.cshtml"
                                                                                                    Write(Language.Between);

            
            #line default
            #line hidden

WriteLiteral("</option>\r\n                                <option");

WriteLiteral(" data-value=\"Like\"");

WriteLiteral(">");

            
            #line 635 "..\..\Views\Designer\Index.cshtml"
                                                                                                  Write(Language.Like);

            
            #line default
            #line hidden

WriteLiteral("</option>\r\n                                <option");

WriteLiteral(" data-value=\"NotLike\"");

WriteLiteral(">");

            
            #line 636 "..\..\Views\Designer\Index.cshtml"
                                                                                                     Write(Language.NotLike);

            
            #line default
            #line hidden

WriteLiteral("</option>\r\n                            </select>\r\n                     " +
"       <input");

WriteLiteral(" class=\"form-control\"");

WriteAttribute("placeholder", Tuple.Create(" placeholder=\"", 36169), Tuple.Create("\"", 36198)
            
            #line 637 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 36183), Tuple.Create<System.Object, System.Int32>(Language.Value
, 36183), false)
);

WriteAttribute("title", Tuple.Create(" title=\"", 36199), Tuple.Create("\"", 36222)
            
            #line 637 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 36207), Tuple.Create<System.Object, System.Int32>(Language.Value
, 36207), false)
);

WriteLiteral(" type=\"text\"");

WriteLiteral(" value=\"\"");

// The filter row has two text values and two date values. Between needs a lower and an upper
// bound, which the second input of each pair supplies.
WriteLiteral(" data-id=\"txtValue\"");

WriteLiteral(" />\r\n                            <input");

WriteLiteral(" class=\"form-control\"");

WriteAttribute("placeholder", Tuple.Create(" placeholder=\"", 36323), Tuple.Create("\"", 36352)
            
            #line 638 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 36337), Tuple.Create<System.Object, System.Int32>(Language.Value
, 36337), false)
);

WriteAttribute("title", Tuple.Create(" title=\"", 36353), Tuple.Create("\"", 36376)
            
            #line 638 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 36361), Tuple.Create<System.Object, System.Int32>(Language.Value
, 36361), false)
);

WriteLiteral(" type=\"text\"");

WriteLiteral(" value=\"\"");

WriteLiteral(" data-id=\"txtValue2\"");

WriteLiteral(" />\r\n                            <input");

// The date inputs are readonly, so they cannot be typed into. Their data-date-format of yyyy-mm-dd
// sets a form such as 2024-03-31.
WriteLiteral(" class=\"form-control date-input valid\"");

WriteAttribute("placeholder", Tuple.Create(" placeholder=\"", 36495), Tuple.Create("\"", 36524)
            
            #line 639 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 36509), Tuple.Create<System.Object, System.Int32>(Language.Value
, 36509), false)
);

WriteLiteral(" readonly");

WriteAttribute("title", Tuple.Create(" title=\"", 36534), Tuple.Create("\"", 36557)
            
            #line 639 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 36542), Tuple.Create<System.Object, System.Int32>(Language.Value
, 36542), false)
);

WriteLiteral(" type=\"text\"");

WriteLiteral(" data-id=\"txtDateValue\"");

WriteLiteral(" data-date-format=\"yyyy-mm-dd\"");

WriteLiteral(" />\r\n                            <input");

WriteLiteral(" class=\"form-control date-input valid\"");

WriteAttribute("placeholder", Tuple.Create(" placeholder=\"", 36700), Tuple.Create("\"", 36729)
            
            #line 640 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 36714), Tuple.Create<System.Object, System.Int32>(Language.Value
, 36714), false)
);

WriteLiteral(" readonly");

WriteAttribute("title", Tuple.Create(" title=\"", 36739), Tuple.Create("\"", 36762)
            
            #line 640 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 36747), Tuple.Create<System.Object, System.Int32>(Language.Value
, 36747), false)
);

WriteLiteral(" type=\"text\"");

WriteLiteral(" data-id=\"txtDateValue2\"");

WriteLiteral(" data-date-format=\"yyyy-mm-dd\"");

WriteLiteral(" />\r\n                        </div>\r\n                    </div>\r\n     " +
"           </div>\r\n                <div");

WriteLiteral(" class=\"modal-footer\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"form-inline\"");

WriteLiteral(">\r\n                        <button");

// The Clear button in the footer is marked btnClearAll, which sets it apart from the per-line
// btnClear buttons in the filter rows.
WriteLiteral(" class=\"btn btn-danger left\"");

WriteLiteral(" data-id=\"btnClearAll\"");

WriteLiteral(">");

            
            #line 643 "..\..\Views\Designer\Index.cshtml"
                                                                                            Write(Language.Clear);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnCancel\"");

WriteLiteral(">");

            
            #line 644 "..\..\Views\Designer\Index.cshtml"
                                                                        Write(Language.Cancel);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" data-id=\"btnSave\"");

WriteLiteral(">");

            
            #line 645 "..\..\Views\Designer\Index.cshtml"
                                                                                           Write(Language.Save);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                    </div>\r\n                </div>\r\n            <" +
"/div>\r\n        </div>\r\n    </div>\r\n\r\n    <div");

// The upload dialog takes a file, a name and a header-row flag.
WriteLiteral(" id=\"dgUploadDataItem\"");

WriteLiteral(" class=\"modal dorlavex-dialog\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"modal-dialog\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"modal-content\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"modal-header\"");

WriteLiteral(">\r\n                    <h4");

WriteLiteral(" class=\"modal-title\"");

WriteLiteral(" data-id=\"uploadTitle\"");

WriteLiteral(">");

            
            #line 654 "..\..\Views\Designer\Index.cshtml"
                                                      Write(Language.Upload);

            
            #line default
            #line hidden

WriteLiteral("</h4>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"modal-body noselect\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" data-id=\"fileUpload\"");

WriteLiteral(" data-column-id=\"uploadType\"");

WriteLiteral(">\r\n                        <p>");

            
            #line 656 "..\..\Views\Designer\Index.cshtml"
                      Write(Language.SelectAFileToUpload);

            
            #line default
            #line hidden

WriteLiteral("</p>\r\n                        <form");

WriteLiteral(" class=\"form-upload\"");

WriteLiteral(" id=\"uploader\"");

// onsubmit="return false" stops the browser's own form submission, including the one started by
// pressing Enter in a field. The form is never posted as a normal page request.
WriteLiteral(" onsubmit=\"return false\"");

WriteLiteral(">\r\n                            <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(" for=\"file\"");

WriteLiteral(">");

            
            #line 658 "..\..\Views\Designer\Index.cshtml"
                                                                      Write(Language.File);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                                <input");

WriteLiteral(" data-id=\"fileInput\"");

WriteLiteral(" name=\"Filename\"");

WriteLiteral(" type=\"file\"");

WriteLiteral(">\r\n                            </div>\r\n                            <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(">");

            
            #line 660 "..\..\Views\Designer\Index.cshtml"
                                                                      Write(Language.Name);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                                <input");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" data-id=\"txtName\"");

WriteLiteral(" />\r\n                            </div>\r\n                            <div");

WriteLiteral(" class=\"checkbox\"");

WriteLiteral(">\r\n                                <label>\r\n                                  " +
"  <input");

// The header-row checkbox carries data-boolean and the name HasHeaderRow.
WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"HasHeaderRow\"");

WriteLiteral(" data-boolean");

WriteLiteral(" data-id=\"chHasHeaderRow\"");

WriteLiteral(" />");

            
            #line 664 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                                                     Write(Language.FileHasHeaderRow);

            
            #line default
            #line hidden

WriteLiteral("\r\n                                </label>\r\n                            </div>" +
"\r\n                        </form>\r\n                    </div>\r\n                " +
"</div>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"modal-footer\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"form-inline\"");

WriteLiteral(">\r\n                    <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnCancel\"");

WriteLiteral(">");

            
            #line 669 "..\..\Views\Designer\Index.cshtml"
                                                                        Write(Language.Cancel);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                    <button");

WriteLiteral(" class=\"btn btn-success\"");

WriteLiteral(" type=\"button\"");

// Html.Disable() writes its output straight into the Upload button's start tag, after the other
// attributes.
WriteLiteral(" data-id=\"btnUpload\"");

WriteLiteral(" ");

            
            #line 670 "..\..\Views\Designer\Index.cshtml"
                       Write(Html.Disable());

            
            #line default
            #line hidden

WriteLiteral(">");

            
            #line 671 "..\..\Views\Designer\Index.cshtml"
                  Write(Language.Upload);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </d" +
"iv>\r\n\r\n    <div");

// The external links dialog. Its title starts empty, and a help button opens the help address in a
// new tab.
WriteLiteral(" id=\"dgExternalLinks\"");

WriteLiteral(" class=\"modal dorlavex-dialog\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"modal-dialog\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"modal-content\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"modal-header\"");

WriteLiteral(">\r\n                    <h4");

WriteLiteral(" class=\"modal-title\"");

WriteLiteral("></h4>\r\n                    <a");

WriteLiteral(" class=\"btn btn-default btn-ico right\"");

WriteLiteral(" target=\"_blank\"");

// HelpURL.Dialog_ExternalLinks goes through WriteAttribute, so the address is HTML-encoded. If it
// comes back null, the href attribute is left out.
WriteAttribute("href", Tuple.Create(" href=\"", 39669), Tuple.Create("\"", 39705)
            
            #line 678 "..\..\Views\Designer\Index.cshtml"
, Tuple.Create(Tuple.Create("", 39676), Tuple.Create<System.Object, System.Int32>(HelpURL.Dialog_ExternalLinks
, 39676), false)
);

WriteLiteral("><i");

WriteLiteral(" class=\"ico-help\"");

WriteLiteral("></i></a>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"modal-body noselect\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(" data-id=\"btnNew\"");

WriteLiteral(" title=\"New\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-success btn-ico\"");

WriteLiteral(" aria-expanded=\"false\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-plus\"");

WriteLiteral("></i></button>\r\n                    </div>\r\n\r\n                    <div");

// The table has three header cells (blank, Name, URL). The externalLinkRow template's rows also
// have three cells (clear button, name, link), so rows built from it line up with these columns.
WriteLiteral(" data-id=\"externalLinks\"");

WriteLiteral(">\r\n                        <table");

WriteLiteral(" class=\"table table-striped\"");

WriteLiteral(">\r\n                            <thead>\r\n                                <tr>\r\n             " +
"                       <th");

WriteLiteral(" class=\"col-md-1 center\"");

WriteLiteral("></th>\r\n                                    <th");

WriteLiteral(" class=\"col-md-2\"");

WriteLiteral(">");

            
            #line 690 "..\..\Views\Designer\Index.cshtml"
                                                            Write(Language.Name);

            
            #line default
            #line hidden

WriteLiteral("</th>\r\n                                    <th");

WriteLiteral(" class=\"col-md-6\"");

WriteLiteral(">");

            
            #line 691 "..\..\Views\Designer\Index.cshtml"
                                                            Write(Language.URL);

            
            #line default
            #line hidden

WriteLiteral("</th>\r\n                                </tr>\r\n                            </" +
"thead>\r\n                            <tbody></tbody>\r\n                        </" +
"table>\r\n                    </div>\r\n                </div>\r\n                <d" +
"iv");

WriteLiteral(" class=\"modal-footer\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"form-inline\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnCancel\"");

WriteLiteral(">");

            
            #line 699 "..\..\Views\Designer\Index.cshtml"
                                                                        Write(Language.Cancel);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" data-id=\"btnSave\"");

WriteLiteral(">");

            
            #line 700 "..\..\Views\Designer\Index.cshtml"
                                                                                           Write(Language.Save);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                    </div>\r\n                </div>\r\n            " +
"</div>\r\n        </div>\r\n    </div>\r\n\r\n    <div");

// The measure edit dialog. Its title starts empty, and the body holds title, expression and
// formatting groups.
WriteLiteral(" id=\"dgMeasureEdit\"");

WriteLiteral(" class=\"modal dorlavex-dialog\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"modal-dialog\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"modal-content\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"modal-header\"");

WriteLiteral(">\r\n                    <h4");

WriteLiteral(" class=\"modal-title\"");

WriteLiteral("></h4>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"modal-body noselect\"");

WriteLiteral(">\r\n                    <div>\r\n                        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                            <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(">");

            
            #line 713 "..\..\Views\Designer\Index.cshtml"
                                                                      Write(Language.Title);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                            <input");

// The measure title is marked required and capped at 50 characters, the same cap used by the
// stream title, the transform titles and the case dialog title.
WriteLiteral(" class=\"form-control required\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" data-id=\"txtTitle\"");

WriteLiteral(" maxlength=\"50\"");

WriteLiteral(" />\r\n                            <span></span>\r\n                        </div" +
">\r\n                        <div");

// The expression group carries the calculated-measure class.
WriteLiteral(" class=\"form-group calculated-measure\"");

WriteLiteral(">\r\n                            <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(">");

            
            #line 716 "..\..\Views\Designer\Index.cshtml"
                                                                      Write(Language.Expression);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                            <input");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" data-id=\"txtExpression\"");

WriteLiteral(" />\r\n                            <span></span>\r\n                        </div" +
">\r\n                        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                            <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(">");

            
            #line 719 "..\..\Views\Designer\Index.cshtml"
                                                                      Write(Language.Formatting);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                            <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(">\r\n                                <button");

// The format button starts labelled with the localized Default text. The options under it are
// built just below, using a fixed sample number.
WriteLiteral(" class=\"btn btn-default dropdown-toggle\"");

WriteLiteral(" data-toggle=\"dropdown\"");

WriteLiteral(" title=\"Format\"");

WriteLiteral(">");

            
            #line 720 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                                      Write(Language.Default);

            
            #line default
            #line hidden

WriteLiteral(" <span");

WriteLiteral(" class=\"caret\"");

WriteLiteral("></span></button>\r\n                                <ul");

WriteLiteral(" class=\"dropdown-menu\"");

WriteLiteral(">\r\n");

            
            #line 721 "..\..\Views\Designer\Index.cshtml"
                                     
                                        // The sample value shows what each format does. Without a
                                        // format provider, ToString follows the current culture's
                                        // separators, so the previews below match an English
                                        // culture and may differ in other cultures.
                                        var aNumber = 1234.5678;
                                    
            
            #line default
            #line hidden
WriteLiteral("\r\n                                    <li");

// The Default entry has an empty data-value, so selecting it gives an empty format string, unlike
// every other entry, which carries a pattern.
WriteLiteral(" data-value=\"\"");

WriteLiteral("><a>");

            
            #line 724 "..\..\Views\Designer\Index.cshtml"
                                                   Write(Language.Default);

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                    <li");

WriteLiteral(" class=\"divider\"");

WriteLiteral("></li>\r\n                                    <li");

WriteLiteral(" data-value=\"#,##0.00\"");

WriteLiteral("><a>");

            
            #line 726 "..\..\Views\Designer\Index.cshtml"
                                                         // "#,##0.00" groups thousands and keeps two
                                                         // decimals: 1234.5678 becomes 1,234.57.
                                                         Write(aNumber.ToString("#,##0.00"));

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                    <li");

WriteLiteral(" data-value=\"0.00\"");

WriteLiteral("><a>");

            
            #line 727 "..\..\Views\Designer\Index.cshtml"
                                                 // "0.00" keeps two decimals without grouping:
                                                 // 1234.5678 becomes 1234.57.
                                                 Write(aNumber.ToString("0.00"));

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                    <li");

WriteLiteral(" data-value=\"#,##0\"");

WriteLiteral("><a>");

            
            #line 728 "..\..\Views\Designer\Index.cshtml"
                                                   // "#,##0" groups thousands and rounds to a whole
                                                   // number: 1234.5678 becomes 1,235.
                                                   Write(aNumber.ToString("#,##0"));

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                    <li");

WriteLiteral(" data-value=\"0\"");

WriteLiteral("><a>");

            
            #line 729 "..\..\Views\Designer\Index.cshtml"
                                            // "0" rounds to a whole number with no separators:
                                            // 1234.5678 becomes 1235.
                                            Write(aNumber.ToString("0"));

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                    <li");

WriteLiteral(" data-value=\"0.00%\"");

WriteLiteral("><a>");

            
            #line 730 "..\..\Views\Designer\Index.cshtml"
                                                      // The percent sign is escaped so that .NET prints it
                                                      // as plain text and does not multiply by 100. The
                                                      // preview reads 1234.57%, while an unescaped 0.00%
                                                      // would show 123456.78%. data-value still carries
                                                      // the unescaped 0.00%.
                                                      Write(aNumber.ToString(@"0.00\%"));

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                    <li");

WriteLiteral(" data-value=\"0%\"");

WriteLiteral("><a>");

            
            #line 731 "..\..\Views\Designer\Index.cshtml"
                                                 // The same escaping for the whole-number percent:
                                                 // 1234.5678 previews as 1235%, and data-value stays
                                                 // 0%.
                                                 Write(aNumber.ToString(@"0\%"));

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                    <li");

WriteLiteral(" class=\"divider\"");

WriteLiteral("></li>\r\n                                    <li");

// Custom is the last entry after a divider. The custom-controls group below holds a text input and
// an ellipsis button for entering a pattern.
WriteLiteral(" data-value=\"Custom\"");

WriteLiteral("><a>");

            
            #line 733 "..\..\Views\Designer\Index.cshtml"
                                                     Write(Language.Custom);

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                </ul>\r\n                        " +
"    </div>\r\n                            <div");

WriteLiteral(" class=\"custom-controls\"");

WriteLiteral(">\r\n                                <div");

WriteLiteral(" class=\"input-group\"");

WriteLiteral(">\r\n                                    <input");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" />\r\n                                    <span");

WriteLiteral(" class=\"input-group-btn\"");

WriteLiteral(">\r\n                                        <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(">");

            
            #line 736 "..\..\Views\Designer\Index.cshtml"
                                                                                                                             Write(Language.Ellipsis);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                                    </span>\r\n                      " +
"          </div>\r\n                            </div>\r\n                       " +
" </div>\r\n                        ");

WriteLiteral("\r\n                    </div>\r\n                </div>\r\n                <di" +
"v");

WriteLiteral(" class=\"modal-footer\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"left\"");

WriteLiteral(">\r\n                        <button");

// Both edit dialogs (measure and property) and the stream edit dialog have left and right arrow
// buttons in the footer, alongside Cancel and Save.
WriteLiteral(" class=\"btn btn-default left arrow-btn\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-left\"");

WriteLiteral("></i></button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-default right arrow-btn\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-right\"");

WriteLiteral("></i></button>\r\n                    </div>\r\n                    <div");

WriteLiteral(" class=\"form-inline\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnCancel\"");

WriteLiteral(">");

            
            #line 742 "..\..\Views\Designer\Index.cshtml"
                                                                        Write(Language.Cancel);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" data-id=\"btnSave\"");

WriteLiteral(">");

            
            #line 743 "..\..\Views\Designer\Index.cshtml"
                                                                                           Write(Language.Save);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                    </div>\r\n                </div>\r\n            " +
"</div>\r\n        </div>\r\n    </div>\r\n\r\n    <div");

// The property edit dialog. Its title is localized, and its type, date-format, example and
// number-format groups share one body.
WriteLiteral(" id=\"dgPropertyEdit\"");

WriteLiteral(" class=\"modal dorlavex-dialog\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"modal-dialog\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"modal-content\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"modal-header\"");

WriteLiteral(">\r\n                    <h4");

WriteLiteral(" class=\"modal-title\"");

WriteLiteral(">");

            
            #line 753 "..\..\Views\Designer\Index.cshtml"
                                                  Write(Language.Property);

            
            #line default
            #line hidden

WriteLiteral("</h4>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"modal-body noselect\"");

WriteLiteral(">\r\n                    <div>\r\n                        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                            <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(">");

            
            #line 756 "..\..\Views\Designer\Index.cshtml"
                                                                      Write(Language.Title);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                            <input");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" data-id=\"txtTitle\"");

// Property titles may be up to 100 characters, double the 50 allowed for measure and stream titles
// in this page.
WriteLiteral(" maxlength=\"100\"");

WriteLiteral(" />\r\n                            <span></span>\r\n                        </div" +
">\r\n                        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                            <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(">");

            
            #line 759 "..\..\Views\Designer\Index.cshtml"
                                                                      Write(Language.Type);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                            <div");

// The type button starts labelled with the localized Text value, and its dropdown menu is written
// empty.
WriteLiteral(" class=\"btn-group type\"");

WriteLiteral(">\r\n                                <button");

WriteLiteral(" class=\"btn btn-default dropdown-toggle\"");

WriteLiteral(" data-toggle=\"dropdown\"");

WriteLiteral(" title=\"Format\"");

WriteLiteral(">");

            
            #line 760 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                                      Write(Language.Text);

            
            #line default
            #line hidden

WriteLiteral(" <span");

WriteLiteral(" class=\"caret\"");

WriteLiteral("></span></button>\r\n                                <ul");

WriteLiteral(" class=\"dropdown-menu\"");

WriteLiteral("></ul>\r\n                            </div>\r\n                        </div>" +
"\r\n                        <div");

// The parsing-format select starts with no options. The example span under it is empty as well.
WriteLiteral(" class=\"form-group date-format\"");

WriteLiteral(">\r\n                            <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(" for=\"dsDateFormat\"");

WriteLiteral(">");

            
            #line 762 "..\..\Views\Designer\Index.cshtml"
                                                                      Write(Language.ParsingFormat);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                            <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                <select");

WriteLiteral(" class=\"form-control\"");

WriteLiteral("></select>\r\n                            </div>\r\n                      " +
"  </div>\r\n                        <div");

WriteLiteral(" class=\"form-group example\"");

WriteLiteral(">\r\n                            <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(">Example</label>\r\n                            <span></span>\r\n            " +
"            </div>\r\n                        <div");

// The number-format group repeats the measure dialog's format choices. Its button carries data-id
// dsNumberFormat.
WriteLiteral(" class=\"form-group number-format\"");

WriteLiteral(">\r\n                            <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(">");

            
            #line 767 "..\..\Views\Designer\Index.cshtml"
                                                                      Write(Language.DisplayFormat);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                            <div");

WriteLiteral(" class=\"btn-group format\"");

WriteLiteral(">\r\n                                <button");

WriteLiteral(" class=\"btn btn-default dropdown-toggle\"");

WriteLiteral(" data-id=\"dsNumberFormat\"");

WriteLiteral(" data-toggle=\"dropdown\"");

WriteLiteral(" title=\"Format\"");

WriteLiteral(">");

            
            #line 768 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                                                                                                                Write(Language.Default);

            
            #line default
            #line hidden

WriteLiteral(" <span");

WriteLiteral(" class=\"caret\"");

WriteLiteral("></span></button>\r\n                                <ul");

WriteLiteral(" class=\"dropdown-menu\"");

WriteLiteral(">\r\n");

            
            #line 769 "..\..\Views\Designer\Index.cshtml"
                                     
                                        // aNumber was declared in the measure dialog within this
                                        // same lambda and is set again to the same value. Both
                                        // format menus therefore preview identical numbers.
                                        aNumber = 1234.5678;
                                    
            
            #line default
            #line hidden
WriteLiteral("\r\n                                    <li");

WriteLiteral(" data-value=\"\"");

WriteLiteral("><a>");

            
            #line 772 "..\..\Views\Designer\Index.cshtml"
                                                   Write(Language.Default);

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                    <li");

WriteLiteral(" class=\"divider\"");

WriteLiteral("></li>\r\n                                    <li");

WriteLiteral(" data-value=\"#,##0.00\"");

WriteLiteral("><a>");

            
            #line 774 "..\..\Views\Designer\Index.cshtml"
                                                         Write(aNumber.ToString("#,##0.00"));

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                    <li");

WriteLiteral(" data-value=\"0.00\"");

WriteLiteral("><a>");

            
            #line 775 "..\..\Views\Designer\Index.cshtml"
                                                 Write(aNumber.ToString("0.00"));

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                    <li");

WriteLiteral(" data-value=\"#,##0\"");

WriteLiteral("><a>");

            
            #line 776 "..\..\Views\Designer\Index.cshtml"
                                                   Write(aNumber.ToString("#,##0"));

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                    <li");

WriteLiteral(" data-value=\"0\"");

WriteLiteral("><a>");

            
            #line 777 "..\..\Views\Designer\Index.cshtml"
                                            Write(aNumber.ToString("0"));

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                    <li");

WriteLiteral(" data-value=\"0.00%\"");

WriteLiteral("><a>");

            
            #line 778 "..\..\Views\Designer\Index.cshtml"
                                                      Write(aNumber.ToString(@"0.00\%"));

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                    <li");

WriteLiteral(" data-value=\"0%\"");

WriteLiteral("><a>");

            
            #line 779 "..\..\Views\Designer\Index.cshtml"
                                                 Write(aNumber.ToString(@"0\%"));

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                    <li");

WriteLiteral(" class=\"divider\"");

WriteLiteral("></li>\r\n                                    <li");

WriteLiteral(" data-value=\"Custom\"");

WriteLiteral("><a>");

            
            #line 781 "..\..\Views\Designer\Index.cshtml"
                                                     Write(Language.Custom);

            
            #line default
            #line hidden

WriteLiteral("</a></li>\r\n                                </ul>\r\n                        " +
"    </div>\r\n                            <div");

WriteLiteral(" class=\"custom-controls\"");

WriteLiteral(">\r\n                                <div");

WriteLiteral(" class=\"input-group\"");

WriteLiteral(">\r\n                                    <input");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" />\r\n                                    <span");

WriteLiteral(" class=\"input-group-btn\"");

WriteLiteral(">\r\n                                        <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(">");

            
            #line 784 "..\..\Views\Designer\Index.cshtml"
                                                                                                                             Write(Language.Ellipsis);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                                    </span>\r\n                      " +
"          </div>\r\n                            </div>\r\n                       " +
" </div>\r\n                    </div>\r\n                </div>\r\n                <di" +
"v");

WriteLiteral(" class=\"modal-footer\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"left\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default left arrow-btn\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-left\"");

WriteLiteral("></i></button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-default right arrow-btn\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-right\"");

WriteLiteral("></i></button>\r\n                    </div>\r\n                    <div");

WriteLiteral(" class=\"form-inline\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnCancel\"");

WriteLiteral(">");

            
            #line 792 "..\..\Views\Designer\Index.cshtml"
                                                                        Write(Language.Cancel);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" data-id=\"btnSave\"");

WriteLiteral(">");

            
            #line 793 "..\..\Views\Designer\Index.cshtml"
                                                                                           Write(Language.Save);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                    </div>\r\n                </div>\r\n            " +
"</div>\r\n        </div>\r\n    </div>\r\n\r\n    <div");

// The stream edit dialog. It offers a title (at most 50 characters) and the balance brought
// forward checkbox, plus the two licence-gated checkboxes below.
WriteLiteral(" id=\"dgStreamEdit\"");

WriteLiteral(" class=\"modal dorlavex-dialog\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"modal-dialog\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"modal-content\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"modal-header\"");

WriteLiteral(">\r\n                    <h4");

WriteLiteral(" class=\"modal-title\"");

WriteLiteral(">");

            
            #line 803 "..\..\Views\Designer\Index.cshtml"
                                                  Write(Language.EditStream);

            
            #line default
            #line hidden

WriteLiteral("</h4>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"modal-body noselect\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(">Title</label>\r\n                        <input");

WriteLiteral(" maxlength=\"50\"");

WriteLiteral(" tabindex=\"-1\"");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" id=\"txtTitle\"");

WriteLiteral(" value=\"\"");

WriteLiteral(" />\r\n                        <span></span>\r\n                    </div>\r\n       " +
"             <div");

WriteLiteral(" class=\"checkbox\"");

WriteLiteral(">\r\n                        <label>\r\n                            <input" +
"");

WriteLiteral(" type=\"checkbox\"");

// The checkbox name is BalanceBoughtForward, while its visible label comes from
// Language.BalanceBroughtForward.
WriteLiteral(" name=\"BalanceBoughtForward\"");

WriteLiteral(" data-boolean");

WriteLiteral(" data-id=\"chkBBF\"");

WriteLiteral(" />");

            
            #line 807 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                                                                                Write(Language.BalanceBroughtForward);

            
            #line default
            #line hidden

WriteLiteral("\r\n                        </label>\r\n                    </div>\r\n");

            
            #line 809 "..\..\Views\Designer\Index.cshtml"
                    
            
            #line default
            #line hidden
            
            #line 809 "..\..\Views\Designer\Index.cshtml"
                     // Both values were fixed before any output was written: the licence flag at
                     // the top of Execute and the database's IsFinance from the model. A missing
                     // licence or a non-finance database leaves both checkboxes out of the markup
                     // entirely.
                     if (financialStatementsIsEnabled && Model.Database.IsFinance)
                    {
            
            #line default
            #line hidden
WriteLiteral("                        <div");

WriteLiteral(" class=\"checkbox\"");

WriteLiteral(">\r\n                            <label>\r\n                                <input" +
"");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"Statistical\"");

WriteLiteral(" data-boolean");

WriteLiteral(" data-id=\"chkStatistical\"");

WriteLiteral(" />");

            
            #line 815 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                                                                         Write(Language.Statistical);

            
            #line default
            #line hidden

WriteLiteral("\r\n                            </label>\r\n                        </div>\r\n");

WriteLiteral("                        <div");

WriteLiteral(" class=\"checkbox\"");

WriteLiteral(">\r\n                            <label>\r\n                                <input" +
"");

WriteLiteral(" type=\"checkbox\"");

// This checkbox name contains a space, unlike the other names in the dialog; any code that reads
// inputs by name has to use it exactly as written.
WriteLiteral(" name=\"Variance Stream\"");

WriteLiteral(" data-boolean");

WriteLiteral(" data-id=\"chkStatisticalVariance\"");

WriteLiteral(" />");

            
            #line 820 "..\..\Views\Designer\Index.cshtml"
                                                                                                                                                                                                           Write(Language.VarianceStream);

            
            #line default
            #line hidden

WriteLiteral("\r\n                            </label>\r\n                        </div>\r\n");

            
            #line 822 "..\..\Views\Designer\Index.cshtml"
                    }
            
            #line default
            #line hidden
WriteLiteral("                </div>\r\n                <div");

WriteLiteral(" class=\"modal-footer\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"left\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default left arrow-btn \"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-left\"");

WriteLiteral("></i></button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-default right arrow-btn\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-right\"");

WriteLiteral("></i></button>\r\n                    </div>\r\n                    <div");

WriteLiteral(" class=\"form-inline\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnCancel\"");

WriteLiteral(">");

            
            #line 829 "..\..\Views\Designer\Index.cshtml"
                                                                        Write(Language.Cancel);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" data-id=\"btnSave\"");

WriteLiteral(">");

            
            #line 830 "..\..\Views\Designer\Index.cshtml"
                                                                                           Write(Language.Save);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                    </div>\r\n                </div>\r\n            " +
"</div>\r\n        </div>\r\n    </div>\r\n\r\n    <div");

// The period types table has three header cells (#, Type, blank), matching the checkbox, label and
// options-button cells of each row from the periodTypeRows template.
WriteLiteral(" id=\"dgPeriodTypes\"");

WriteLiteral(" class=\"modal dorlavex-dialog\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"modal-dialog\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"modal-content\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"modal-header\"");

WriteLiteral(">\r\n                    <h4");

WriteLiteral(" class=\"modal-title\"");

WriteLiteral(">");

            
            #line 840 "..\..\Views\Designer\Index.cshtml"
                                                  Write(Language.PeriodTypes);

            
            #line default
            #line hidden

WriteLiteral("</h4>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"modal-body noselect\"");

WriteLiteral(">\r\n                    <table");

WriteLiteral(" class=\"table table-striped\"");

WriteLiteral(">\r\n                        <thead>\r\n                            <tr>\r\n        " +
"                        <th>#</th>\r\n                                <th>");

            
            #line 847 "..\..\Views\Designer\Index.cshtml"
                                               Write(Language.Type);

            
            #line default
            #line hidden

WriteLiteral("</th>\r\n                                <th></th>\r\n                            " +
"</tr>\r\n                        </thead>\r\n                        <tbody></tbody>" +
"\r\n                    </table>\r\n                </div>\r\n                <div" +
"");

WriteLiteral(" class=\"modal-footer\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"form-inline\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnCancel\"");

WriteLiteral(">");

            
            #line 852 "..\..\Views\Designer\Index.cshtml"
                                                                        Write(Language.Cancel);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" data-id=\"btnSave\"");

WriteLiteral(">");

            
            #line 853 "..\..\Views\Designer\Index.cshtml"
                                                                                           Write(Language.Save);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                    </div>\r\n                </div>\r\n            " +
"</div>\r\n        </div>\r\n    </div>\r\n\r\n    <div");

// The period type options dialog holds two number inputs: days to summarise and moving periods.
WriteLiteral(" id=\"dgPeriodTypeOptions\"");

WriteLiteral(" class=\"modal dorlavex-dialog\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"modal-dialog\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"modal-content\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"modal-header\"");

WriteLiteral(">\r\n                    <h4");

WriteLiteral(" class=\"modal-title\"");

WriteLiteral(">");

            
            #line 863 "..\..\Views\Designer\Index.cshtml"
                                                  Write(Language.Options);

            
            #line default
            #line hidden

WriteLiteral("</h4>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"modal-body noselect\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"option-input-container\"");

WriteLiteral(" data-id=\"divDayInput\"");

WriteLiteral(">\r\n                        <label>");

            
            #line 866 "..\..\Views\Designer\Index.cshtml"
                         Write(Language.DaysToSummarise);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                        <div>\r\n");

WriteLiteral("                            ");

            
            #line 868 "..\..\Views\Designer\Index.cshtml"
                       Write(Language.Last);

            
            #line default
            #line hidden

WriteLiteral(" <input");

// The days input accepts 0 through 10000 through min and max. It sits between the localized Last
// and Days words, so the line reads like "Last 30 Days".
WriteLiteral(" type=\"number\"");

WriteLiteral(" pattern=\"\\d+\"");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" data-id=\"txtDays\"");

WriteLiteral(" min=\"0\"");

WriteLiteral(" max=\"10000\"");

WriteLiteral("> ");

            
            #line 868 "..\..\Views\Designer\Index.cshtml"
                                                                                                                          Write(Language.Days);

            
            #line default
            #line hidden

WriteLiteral("\r\n                        </div>\r\n                    </div>\r\n           " +
"         <div");

WriteLiteral(" class=\"option-input-container\"");

WriteLiteral(" data-id=\"divMovingInput\"");

WriteLiteral(">\r\n                        <label>");

            
            #line 871 "..\..\Views\Designer\Index.cshtml"
                         Write(Language.MovingPeriods);

            
            #line default
            #line hidden

WriteLiteral("</label>\r\n                        <input");

WriteLiteral(" type=\"number\"");

WriteLiteral(" pattern=\"\\d+\"");

WriteLiteral(" class=\"form-control\"");

// Moving periods shares the same 0 to 10000 range as the days input.
WriteLiteral(" data-id=\"txtMovingPeriods\"");

WriteLiteral(" min=\"0\"");

WriteLiteral(" max=\"10000\"");

WriteLiteral(">\r\n                    </div>\r\n                </div>\r\n                <d" +
"iv");

WriteLiteral(" class=\"modal-footer\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"form-inline\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnCancel\"");

WriteLiteral(">");

            
            #line 875 "..\..\Views\Designer\Index.cshtml"
                                                                        Write(Language.Cancel);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" data-id=\"btnSave\"");

WriteLiteral(">");

            
            #line 876 "..\..\Views\Designer\Index.cshtml"
                                                                                           Write(Language.Save);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                    </div>\r\n                </div>\r\n            " +
"</div>\r\n        </div>\r\n    </div>\r\n\r\n    <div");

// The date format dialog. It has an empty format select and an example span, like the date-format
// part of the property dialog.
WriteLiteral(" id=\"dgDateEdit\"");

WriteLiteral(" class=\"modal dorlavex-dialog\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"modal-dialog\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"modal-content\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"modal-header\"");

WriteLiteral(">\r\n                    <h4");

WriteLiteral(" class=\"modal-title\"");

WriteLiteral(">");

            
            #line 886 "..\..\Views\Designer\Index.cshtml"
                                                  Write(Language.DateFormat);

            
            #line default
            #line hidden

WriteLiteral("</h4>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"modal-body noselect\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(" for=\"dsDateFormat\"");

WriteLiteral(">Format</label>\r\n                        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                            <select");

WriteLiteral(" class=\"form-control\"");

WriteLiteral("></select>\r\n                        </div>\r\n                    </div>" +
"\r\n                    <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" class=\"control-label example\"");

WriteLiteral(">Example</label>\r\n      " +
"                  <span></span>\r\n                    </div>\r\n                " +
"</div>\r\n                <div");

WriteLiteral(" class=\"modal-footer\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"form-inline\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnCancel\"");

WriteLiteral(">");

            
            #line 896 "..\..\Views\Designer\Index.cshtml"
                                                                        Write(Language.Cancel);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" data-id=\"btnSave\"");

WriteLiteral(">");

            
            #line 897 "..\..\Views\Designer\Index.cshtml"
                                                                                           Write(Language.Save);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                    </div>\r\n                </div>\r\n            " +
"</div>\r\n        </div>\r\n    </div>\r\n\r\n    <div");

// The calculate transform dialog. It offers a title of at most 50 characters, an expression
// textarea and a Delete button on the left of the footer.
WriteLiteral(" id=\"dgCalculateTransform\"");

WriteLiteral(" class=\"modal dorlavex-dialog\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"modal-dialog\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"modal-content\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"modal-header\"");

WriteLiteral(">\r\n                    <h4");

WriteLiteral(" class=\"modal-title\"");

WriteLiteral(">");

            
            #line 907 "..\..\Views\Designer\Index.cshtml"
                                                  Write(Language.Calculate);

            
            #line default
            #line hidden

WriteLiteral("</h4>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"modal-body noselect\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(">Title</label>\r\n                        <input");

WriteLiteral(" tabindex=\"-1\"");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" id=\"txtTitle\"");

WriteLiteral(" value=\"\"");

WriteLiteral(" maxlength=\"50\"");

WriteLiteral(" />\r\n                        <span></span>\r\n                    </div>\r\n   " +
"                 <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(">Expression</label>\r\n                        <textarea");

WriteLiteral(" cols=\"40\"");

WriteLiteral(" rows=\"5\"");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" id=\"txtExpression\"");

WriteLiteral(" value=\"\"");

// spellcheck="false" stops the browser from underlining words in the expression.
WriteLiteral(" spellcheck=\"false\"");

WriteLiteral("></textarea>\r\n                        <span></span>\r\n                    </" +
"div>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"modal-footer\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"form-inline\"");

WriteLiteral(">\r\n                        <button");

// Delete sits apart from Cancel and Save through the left class and uses the btn-danger style.
WriteLiteral(" class=\"btn btn-danger left\"");

WriteLiteral(" data-id=\"btnDelete\"");

WriteLiteral(">");

            
            #line 918 "..\..\Views\Designer\Index.cshtml"
                                                                                          Write(Language.Delete);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-id=\"btnCancel\"");

WriteLiteral(">");

            
            #line 919 "..\..\Views\Designer\Index.cshtml"
                                                                        Write(Language.Cancel);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                        <button");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" data-id=\"btnSave\"");

WriteLiteral(">");

            
            #line 920 "..\..\Views\Designer\Index.cshtml"
                                                                                           Write(Language.Save);

            
            #line default
            #line hidden

WriteLiteral("</button>\r\n                    </div>\r\n                </div>\r\n            " +
"</div>\r\n        </div>\r\n    </div>\r\n\r\n");

});

        }
    }
}
