/*
 * Renders a standalone HTML report describing one database in the Administration area, reading the
 * view model's Database, DatabaseMetadata and FromDate. The head sets a localized title, a favicon
 * and four stylesheet bundles. The body shows a logo and the database display name above five
 * collapsible panels: general database info, defined periods, dimensions with their properties,
 * streams, and measures. Each panel after the first is filled by looping over a collection from
 * the model, so an empty collection leaves that panel with only its headings. Script bundles and a
 * small inline script come last, after all the markup they act on, and the inline script keeps
 * each panel's plus and minus icons in step with clicks on its heading.
 */
namespace ASP
{
    using System;
    using System.IO;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using Microsoft.AspNet.Identity;
    using Microsoft.AspNet.Identity.Owin;
    using Microsoft.Owin;
    using Microsoft.Owin.Security;
    using Shared.Web.Extensions;
    using Dorlavex.Extensions;
    using Dorlavex.Query.Extensions;
    using Dorlavex.MultiLingual.LanguageResources;
    
    /// <summary>
    /// View page typed to AdministrationDatabaseReportViewModel, so Model is that view model and
    /// every value in the report is read either from it or from the Language resource class.
    /// </summary>
    public class _Page_Areas_Administration_Views_Database_Report_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.AdministrationDatabaseReportViewModel>
    {
        public _Page_Areas_Administration_Views_Database_Report_cshtml()
        {
        }
        /// <summary>
        /// Returns the current HttpApplication as global_asax; the direct cast throws
        /// InvalidCastException if the running application instance is of another type.
        /// </summary>
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        /// <summary>
        /// Produces the whole response in one pass: each WriteLiteral, WriteAttribute and Write
        /// call appends to the output in turn, so moving a call moves that piece of markup. Write
        /// HTML-encodes the values it is given unless they are already HTML strings, so names from
        /// the model are emitted as text rather than as markup.
        /// </summary>
        public override void Execute()
        {
WriteLiteral("\r\n");
  
    // With no layout, this page emits the complete document itself, from the doctype through the
    // closing html tag, and no shared layout or layout sections are applied around it.
    Layout = null;

WriteLiteral("\r\n\r\n<!DOCTYPE html>\r\n\r\n<html>\r\n<head>\r\n    <title>");
          // The title comes from the Language resource class rather than fixed text, as do every
          // label, heading and tooltip on the page.
          Write(Language.DatabaseReport);
WriteLiteral("</title>\r\n    <meta");
WriteLiteral(" name=\"viewport\"");
WriteLiteral(" content=\"width=device-width, initial-scale=1.0\"");
WriteLiteral(">\r\n    <meta");
WriteLiteral(" http-equiv=\"X-UA-Compatible\"");
WriteLiteral(" content=\"IE=edge\"");
WriteLiteral(" />\r\n    <link");
WriteLiteral(" rel=\"icon\"");
// The favicon address is the Administration area's favicon from the Images helper; the final false
// marks the value as non-literal, so it is HTML-encoded when written into the attribute.
WriteAttribute("href", Tuple.Create(" href=\"", 494), Tuple.Create("\"", 543)
, Tuple.Create(Tuple.Create("", 501), Tuple.Create<System.Object, System.Int32>(Url.Images().Favicon(Dorlavex.ViewModels.Area.Administration), 501), false)
);
WriteLiteral(" type=\"image/png\"");
WriteLiteral(" />\r\n\r\n");
WriteLiteral("    ");
          // Stylesheets load in this order, so where rules of equal specificity clash, a later
          // bundle such as administration-database wins over bootstrap; reordering these calls can
          // change how the report looks.
          Write(Html.RenderStylesheetBundle("bootstrap"));
WriteLiteral("\r\n");
WriteLiteral("    ");
          Write(Html.RenderStylesheetBundle("dorlavex-js"));
WriteLiteral("\r\n");
WriteLiteral("    ");
          Write(Html.RenderStylesheetBundle("dorlavex-ui"));
WriteLiteral("\r\n");
WriteLiteral("    ");
          Write(Html.RenderStylesheetBundle("administration-database"));
WriteLiteral("\r\n</head>\r\n<body");
WriteLiteral(" id=\"bodyDbReport\"");
WriteLiteral(">\r\n    <div");
WriteLiteral(" class=\"reportPage\"");
WriteLiteral(">\r\n        <div");
WriteLiteral(" class=\"header left\"");
WriteLiteral(">\r\n            <img");
// The logo is the branded image path for logo-print.svg; with WriteAttribute, a null URL as the
// only value leaves out the src attribute entirely instead of writing an empty one.
WriteAttribute("src", Tuple.Create(" src=\"", 886), Tuple.Create("\"", 927)
, Tuple.Create(Tuple.Create("", 892), Tuple.Create<System.Object, System.Int32>(Url.BrandedImage("logo-print.svg"), 892), false)
);
WriteLiteral(" />\r\n        </div>\r\n        <div");
WriteLiteral(" class=\"header right\"");
WriteLiteral(">\r\n            <h2>");
           // The display name heads the page here and is written again as a row of the info table
           // below.
           Write(Model.Database.DisplayName);
WriteLiteral("</h2>\r\n        </div>\r\n        <div");
WriteLiteral(" class=\"panel-group\"");
WriteLiteral(" id=\"accordion2\"");
WriteLiteral(">\r\n            <div");
WriteLiteral(" class=\"panel panel-default\"");
WriteLiteral(">\r\n                <div");
WriteLiteral(" class=\"panel-heading\"");
// Each panel heading is an anchor whose href names the panel body it opens and closes; Bootstrap's
// collapse plugin reads data-toggle and href from it, so the href must match the id of the body
// div.
WriteLiteral(">\r\n                    <a");
WriteLiteral(" class=\"accordion-toggle\"");
WriteLiteral(" data-toggle=\"collapse\"");
WriteLiteral(" data-parent=\"#collapseDB\"");
WriteLiteral(" href=\"#collapseDB\"");
WriteLiteral(">\r\n                        <i");
// The plus icon starts with the minimised class and the minus icon without it; the inline script
// flips the class on both at every click, so exactly one icon of the pair carries it at any time.
WriteLiteral(" class=\"ico-plus ico8 minimised\"");
// Icon tooltips are localized; this pair of titles repeats unchanged in each of the five panel
// headings.
WriteAttribute("title", Tuple.Create(" title=\"", 1370), Tuple.Create("\"", 1396)
, Tuple.Create(Tuple.Create("", 1378), Tuple.Create<System.Object, System.Int32>(Language.Maximise, 1378), false)
);
WriteLiteral("></i>\r\n                        <i");
WriteLiteral(" class=\"ico-minus ico8\"");
WriteAttribute("title", Tuple.Create(" title=\"", 1453), Tuple.Create("\"", 1479)
, Tuple.Create(Tuple.Create("", 1461), Tuple.Create<System.Object, System.Int32>(Language.Minimise, 1461), false)
);
WriteLiteral("></i>\r\n");
WriteLiteral("                        ");
                   Write(Language.DatabaseInfo);
WriteLiteral("\r\n                    </a>\r\n                </div>\r\n                <div");
WriteLiteral(" id=\"collapseDB\"");
// The "collapse in" classes make the panel body start expanded, so every panel of the report is
// open when the page loads.
WriteLiteral(" class=\"panel-collapse collapse in\"");
WriteLiteral(">\r\n                    <div");
WriteLiteral(" class=\"panel-collapse\"");
WriteLiteral(">\r\n                        <table");
WriteLiteral(" class=\"table table-bordered\"");
// The info table holds label and value rows: the label cell wraps a localized name in strong, and
// the value cell shows the matching property of the database.
WriteLiteral(">\r\n                            <thead>\r\n                                <tr>\r\n                                    <td");
WriteLiteral(" data-id=\"label\"");
WriteLiteral("><strong>");
                                                               Write(Language.ID);
WriteLiteral("</strong></td>\r\n                                    <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(">");
                                                                                     Write(Model.Database.ID);
WriteLiteral("</td>\r\n                                </tr>\r\n                                <tr>\r\n                                    <td");
WriteLiteral(" data-id=\"label\"");
WriteLiteral("><strong>");
                                                               Write(Language.Name);
WriteLiteral("</strong></td>\r\n                                    <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(">");
                                                                                       Write(Model.Database.Name);
WriteLiteral("</td>\r\n                                </tr>\r\n                                <tr>\r\n                                    <td");
WriteLiteral(" data-id=\"label\"");
WriteLiteral("><strong>");
                                                               Write(Language.DisplayName);
WriteLiteral("</strong></td>\r\n                                    <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(">");
                                                                                         Write(Model.Database.DisplayName);
WriteLiteral("</td>\r\n                                </tr>\r\n                                <tr>\r\n                                    <td");
WriteLiteral(" data-id=\"label\"");
WriteLiteral("><strong>");
                                                               Write(Language.MinDate);
WriteLiteral("</strong></td>\r\n                                    <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(">");
                                                                                         // MinDate is formatted with the custom pattern
                                                                                         // yyyy-MM-dd, giving a four-digit year, then a
                                                                                         // two-digit month and day, joined by hyphens; it is
                                                                                         // read directly, without the HasValue check that the
                                                                                         // stream dates need further down.
                                                                                         Write(Model.DatabaseMetadata.MinDate.ToString("yyyy-MM-dd"));
WriteLiteral("</td>\r\n                                </tr>\r\n                                <tr>\r\n                                    <td");
WriteLiteral(" data-id=\"label\"");
WriteLiteral("><strong>");
                                                               Write(Language.MaxDate);
WriteLiteral("</strong></td>\r\n                                    <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(">");
                                                                                         Write(Model.DatabaseMetadata.MaxDate.ToString("yyyy-MM-dd"));
// Closes the database info panel and opens the defined periods panel; this and the later panels
// add the report-entity class, which the info panel does not have.
WriteLiteral("</td>\r\n                                </tr>\r\n                        </table>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n            <div");
WriteLiteral(" class=\"panel panel-default report-entity\"");
WriteLiteral(">\r\n                <div");
WriteLiteral(" class=\"panel-heading\"");
WriteLiteral(">\r\n                    <a");
WriteLiteral(" class=\"accordion-toggle\"");
WriteLiteral(" data-toggle=\"collapse\"");
WriteLiteral(" data-parent=\"#collapsePeriod\"");
WriteLiteral(" href=\"#collapsePeriod\"");
WriteLiteral(">\r\n                        <i");
WriteLiteral(" class=\"ico-plus ico8 minimised\"");
WriteAttribute("title", Tuple.Create(" title=\"", 3558), Tuple.Create("\"", 3584)
, Tuple.Create(Tuple.Create("", 3566), Tuple.Create<System.Object, System.Int32>(Language.Maximise, 3566), false)
);
WriteLiteral("></i>\r\n                        <i");
WriteLiteral(" class=\"ico-minus ico8\"");
WriteAttribute("title", Tuple.Create(" title=\"", 3641), Tuple.Create("\"", 3667)
, Tuple.Create(Tuple.Create("", 3649), Tuple.Create<System.Object, System.Int32>(Language.Minimise, 3649), false)
);
WriteLiteral("></i>\r\n");
WriteLiteral("                        ");
                   Write(Language.DefinedPeriods);
WriteLiteral("\r\n                    </a>\r\n                </div>\r\n                <div");
WriteLiteral(" id=\"collapsePeriod\"");
WriteLiteral(" class=\"panel-collapse collapse in\"");
WriteLiteral(">\r\n                    <div");
WriteLiteral(" class=\"panel-collapse\"");
WriteLiteral(">\r\n                        <table");
WriteLiteral(" class=\"table table-bordered\"");
// The period table has three header cells, name, type and period, in the same order as the three
// cells written for each row in the loop below.
WriteLiteral(">\r\n                            <thead>\r\n                            <th");
WriteLiteral(" data-id=\"label-header\"");
WriteLiteral(">");
                                               Write(Language.Name);
WriteLiteral("</th>\r\n                            <th");
WriteLiteral(" data-id=\"label-header\"");
WriteLiteral(">");
                                               Write(Language.Type);
WriteLiteral("</th>\r\n                            <th");
WriteLiteral(" data-id=\"label-header\"");
WriteLiteral(">");
                                               Write(Language.Period);
WriteLiteral("</th>\r\n                            </thead>\r\n\r\n");
                             // One row per defined period of the database, in the collection's
                             // order; an empty collection leaves a table with only its header
                             // cells, and a null one makes the foreach throw a
                             // NullReferenceException and ends the render.
                             foreach (var definedPeriod in Model.Database.DefinedPeriods)
                            {
WriteLiteral("                                <tr>\r\n                                    <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(">");
                                                               Write(definedPeriod.Name);
WriteLiteral("</td>\r\n                                    <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(">");
                                                                 // The period type is resolved from the period
                                                                 // together with the database metadata, and only its
                                                                 // Name is shown.
                                                                 Write(definedPeriod.GetPeriodType(Model.DatabaseMetadata).Name);
WriteLiteral("</td>\r\n                                    <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(">");
                                                                 // The period text is built from the metadata and the
                                                                 // model's FromDate; this is the only place on the
                                                                 // page where FromDate is read.
                                                                 Write(definedPeriod.PeriodText(Model.DatabaseMetadata, Model.FromDate));
WriteLiteral("</td>\r\n                                </tr>\r\n");
                            }
WriteLiteral("                        </table>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n            <div");
WriteLiteral(" class=\"panel panel-default report-entity\"");
WriteLiteral(">\r\n                <div");
WriteLiteral(" class=\"panel-heading\"");
WriteLiteral(">\r\n                    <a");
WriteLiteral(" class=\"accordion-toggle\"");
WriteLiteral(" data-toggle=\"collapse\"");
WriteLiteral(" data-parent=\"#collapseDimensions\"");
WriteLiteral(" href=\"#collapseDimensions\"");
WriteLiteral(">\r\n                        <i");
WriteLiteral(" class=\"ico-plus ico8 minimised\"");
WriteAttribute("title", Tuple.Create(" title=\"", 5208), Tuple.Create("\"", 5234)
, Tuple.Create(Tuple.Create("", 5216), Tuple.Create<System.Object, System.Int32>(Language.Maximise, 5216), false)
);
WriteLiteral("></i>\r\n                        <i");
WriteLiteral(" class=\"ico-minus ico8\"");
WriteAttribute("title", Tuple.Create(" title=\"", 5291), Tuple.Create("\"", 5317)
, Tuple.Create(Tuple.Create("", 5299), Tuple.Create<System.Object, System.Int32>(Language.Minimise, 5299), false)
);
WriteLiteral("></i>\r\n");
WriteLiteral("                        ");
                   Write(Language.Dimensions);
WriteLiteral("\r\n                    </a>\r\n                </div>\r\n                <div");
WriteLiteral(" id=\"collapseDimensions\"");
WriteLiteral(" class=\"panel-collapse collapse in\"");
WriteLiteral(">\r\n                    <div");
WriteLiteral(" class=\"panel-collapse\"");
WriteLiteral(">\r\n");
                         // Each dimension gets its own block, its name in bold followed by a table
                         // of its properties, so this panel holds one table per dimension rather
                         // than a single shared table.
                         foreach (var dimension in Model.DatabaseMetadata.Dimensions)
                        {
WriteLiteral("                            <div");
WriteLiteral(" class=\"report-entity\"");
WriteLiteral(">\r\n                                <strong>");
                                   Write(dimension.Name);
WriteLiteral("</strong>\r\n                                <table");
WriteLiteral(" class=\"table table-bordered\"");
WriteLiteral(" style=\"margin-top: 10px; margin-bottom: 10px;\"");
WriteLiteral(">\r\n                                    <thead>\r\n                                    <th");
WriteLiteral(" data-id=\"label-header\"");
// The header and body cells use the same 66% and 34% widths in every dimension table, so the
// property and type columns line up from one dimension's table to the next.
WriteLiteral(" style=\"width: 66%;\"");
WriteLiteral(">");
                                                                                            Write(Language.Property);
WriteLiteral("</th>\r\n                                    <th");
WriteLiteral(" data-id=\"label-header\"");
WriteLiteral(" style=\"width: 34%;\"");
WriteLiteral(">");
                                                                                            Write(Language.Type);
WriteLiteral("</th>\r\n                                    </thead>\r\n");
                                     // Inner loop over the current dimension's properties; a
                                     // dimension with no properties still shows its name and its
                                     // header row.
                                     foreach (var element in dimension.Properties)
                                    {
WriteLiteral("                                        <tr>\r\n                                            <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(" style=\"width: 66%;\"");
WriteLiteral(">");
                                                                              Write(element.Name);
WriteLiteral("</td>\r\n                                            <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(" style=\"width: 34%;\"");
WriteLiteral(">");
                                                                              // The type cell shows element.Type in its string
                                                                              // form, HTML-encoded by Write.
                                                                              Write(element.Type);
WriteLiteral("</td>\r\n                                        </tr>\r\n");
                                    }
WriteLiteral("                                </table>\r\n                            </div>\r\n");
                        }
WriteLiteral("                    </div>\r\n                </div>\r\n            </div>\r\n            <div");
WriteLiteral(" class=\"panel panel-default report-entity\"");
WriteLiteral(">\r\n                <div");
WriteLiteral(" class=\"panel-heading\"");
WriteLiteral(">\r\n                    <a");
WriteLiteral(" class=\"accordion-toggle\"");
WriteLiteral(" data-toggle=\"collapse\"");
WriteLiteral(" data-parent=\"#collapseStreams\"");
WriteLiteral(" href=\"#collapseStreams\"");
WriteLiteral(">\r\n                        <i");
WriteLiteral(" class=\"ico-plus ico8 minimised\"");
WriteAttribute("title", Tuple.Create(" title=\"", 7142), Tuple.Create("\"", 7168)
, Tuple.Create(Tuple.Create("", 7150), Tuple.Create<System.Object, System.Int32>(Language.Maximise, 7150), false)
);
WriteLiteral("></i>\r\n                        <i");
WriteLiteral(" class=\"ico-minus ico8\"");
WriteAttribute("title", Tuple.Create(" title=\"", 7225), Tuple.Create("\"", 7251)
, Tuple.Create(Tuple.Create("", 7233), Tuple.Create<System.Object, System.Int32>(Language.Minimise, 7233), false)
);
WriteLiteral("></i>\r\n");
WriteLiteral("                        ");
                   Write(Language.Streams);
WriteLiteral("\r\n                    </a>\r\n                </div>\r\n                <div");
WriteLiteral(" id=\"collapseStreams\"");
WriteLiteral(" class=\"panel-collapse collapse in\"");
WriteLiteral(">\r\n                    <div");
WriteLiteral(" class=\"panel-collapse\"");
WriteLiteral(">\r\n                        <table");
WriteLiteral(" class=\"table table-bordered\"");
// The stream table has four header cells, name, first date, last date and balance flag, matching
// the four cells written for each stream below.
WriteLiteral(">\r\n                            <thead>\r\n                            <th");
WriteLiteral(" data-id=\"label-header\"");
WriteLiteral(">");
                                               Write(Language.Name);
WriteLiteral("</th>\r\n                            <th");
WriteLiteral(" data-id=\"label-header\"");
WriteLiteral(">");
                                               Write(Language.MinDate);
WriteLiteral("</th>\r\n                            <th");
WriteLiteral(" data-id=\"label-header\"");
WriteLiteral(">");
                                               Write(Language.MaxDate);
WriteLiteral("</th>\r\n                            <th");
WriteLiteral(" data-id=\"label-header\"");
WriteLiteral(">");
                                               Write(Language.IsBalance);
WriteLiteral("</th>\r\n                            </thead>\r\n");
                             foreach (var stream in Model.DatabaseMetadata.Streams)
                            {
WriteLiteral("                                <tr>\r\n                                    <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(">");
                                                               Write(stream.Name);
WriteLiteral("</td>\r\n                                    <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(">");
                                                                 // Stream dates are nullable: with a value they use
                                                                 // the same yyyy-MM-dd pattern, and without one the
                                                                 // cell is left empty, so a stream with no minimum
                                                                 // date shows a blank first-date cell.
                                                                 Write(stream.MinDate.HasValue ? stream.MinDate.Value.ToString("yyyy-MM-dd") : "");
WriteLiteral("</td>\r\n                                    <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(">");
                                                                 Write(stream.MaxDate.HasValue ? stream.MaxDate.Value.ToString("yyyy-MM-dd") : "");
WriteLiteral("</td>\r\n                                    <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(">");
                                                                 // IsBalance is written in its raw string form, with
                                                                 // no localized yes or no text.
                                                                 Write(stream.IsBalance);
WriteLiteral("</td>\r\n                                </tr>\r\n");
                            }
WriteLiteral("                        </table>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n\r\n            <div");
WriteLiteral(" class=\"panel panel-default report-entity\"");
WriteLiteral(">\r\n                <div");
WriteLiteral(" class=\"panel-heading\"");
WriteLiteral(">\r\n                    <a");
WriteLiteral(" class=\"accordion-toggle\"");
WriteLiteral(" data-toggle=\"collapse\"");
WriteLiteral(" data-parent=\"#collapseMeasures\"");
WriteLiteral(" href=\"#collapseMeasures\"");
WriteLiteral(">\r\n                        <i");
WriteLiteral(" class=\"ico-plus ico8 minimised\"");
WriteAttribute("title", Tuple.Create(" title=\"", 8994), Tuple.Create("\"", 9020)
, Tuple.Create(Tuple.Create("", 9002), Tuple.Create<System.Object, System.Int32>(Language.Maximise, 9002), false)
);
WriteLiteral("></i>\r\n                        <i");
WriteLiteral(" class=\"ico-minus ico8\"");
WriteAttribute("title", Tuple.Create(" title=\"", 9077), Tuple.Create("\"", 9103)
, Tuple.Create(Tuple.Create("", 9085), Tuple.Create<System.Object, System.Int32>(Language.Minimise, 9085), false)
);
WriteLiteral("></i>\r\n");
WriteLiteral("                        ");
                   Write(Language.Measures);
WriteLiteral("\r\n                    </a>\r\n                </div>\r\n                <div");
WriteLiteral(" id=\"collapseMeasures\"");
WriteLiteral(" class=\"panel-collapse collapse in\"");
WriteLiteral(">\r\n                    <div");
WriteLiteral(" class=\"panel-collapse\"");
WriteLiteral(">\r\n                        <table");
WriteLiteral(" class=\"table table-bordered\"");
WriteLiteral(">\r\n");
                             // The measures table has no header row; each measure is a single-cell
                             // row holding its name, and a metadata object with no measures leaves
                             // an empty table.
                             foreach (var measure in Model.DatabaseMetadata.Measures)
                            {
WriteLiteral("                                <tr>\r\n                                    <td");
WriteLiteral(" data-id=\"value\"");
WriteLiteral(">");
                                                               Write(measure.Name);
WriteLiteral("</td>\r\n                                </tr>\r\n");
                            }
// Closes the last panel, the panel group and the report page wrapper, so every script written
// below comes after all the markup.
WriteLiteral("                        </table>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n\r\n");
WriteLiteral("    ");
          // Script bundles are placed at the end of the body in this order; the inline script
          // further down calls $, so one of the scripts written before it must define that
          // function.
          Write(Html.RenderScriptBundle("libraries"));
WriteLiteral("\r\n");
WriteLiteral("    ");
          // The Resources action is rendered as a script between the library bundle and the
          // dorlavex bundles, so whatever it defines is in place before those bundles run. The
          // cacheKey route value is passed as an empty string.
          Write(Scripts.Render(Url.Action("Resources", "Home", new {
                cacheKey = ""
            })));
WriteLiteral("\r\n");
WriteLiteral("    ");
          // dorlavex-ui is written after dorlavex, so code in it can use at load time whatever
          // dorlavex has already defined.
          Write(Html.RenderScriptBundle("dorlavex"));
WriteLiteral("\r\n");
WriteLiteral("    ");
          Write(Html.RenderScriptBundle("dorlavex-ui"));
WriteLiteral("\r\n    <script");
// The nonce attribute carries the value GetNonce returns for the current request; under a
// Content-Security-Policy that allows inline scripts by nonce, the browser runs this block only
// when the attribute matches the nonce in the policy.
WriteAttribute("nonce", Tuple.Create(" nonce=\"", 10045), Tuple.Create("\"", 10084)
, Tuple.Create(Tuple.Create("", 10053), Tuple.Create<System.Object, System.Int32>(global::Shared.Web.Extensions.HttpExtensions.GetNonce(System.Web.HttpContext.Current), 10053), false)
);
// Binds a click handler to every accordion toggle inside the panel group; it runs as the body is
// parsed, after the toggles already exist, so no ready handler is needed. On a click it toggles
// minimised on the first child (the plus icon) and on the last child (the minus icon) of the
// clicked toggle; children() returns elements only, so the heading text between them is skipped.
WriteLiteral(">\r\n        var $accordLinks = $('.panel-group .accordion-toggle');\r\n\r\n        $accordLinks.click(function () {\r\n            $(this).children().first().toggleClass(\"minimised\");\r\n            $(this).children().last().toggleClass(\"minimised\");\r\n        });\r\n    </script>\r\n</body>\r\n</html>");
        }
    }
}
