/*
 * Renders the settings form for a text widget. The form has two radio buttons for the border
 * style, none or solid, and three colour inputs marked data-widget="colorpicker", labelled with
 * the localised background colour, border colour and border highlight strings. The server fills in
 * only the localised titles and labels and the widget's ID. No radio is checked and every
 * data-old-value is null, so the form shows no current setting. Model.Widget must not be null,
 * because each colour input reads its ID for both name and data-name.
 */
namespace ASP {
    using System;
    
    
    #line 1 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
    
    #line default
    #line hidden
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    
    #line 1 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
    using Dorlavex.MultiLingual.LanguageResources;
    
    #line default
    #line hidden
    
    #line 5 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
    using Dorlavex.ViewModels;
    
    #line default
    #line hidden
    
    #line 1 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
    using Shared.Web.Extensions;
    
    #line default
    #line hidden
    
    #line 2 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
    using Shared.Extensions;
    
    #line default
    #line hidden
    using System.Web.Optimization;
    using Dorlavex.Extensions;
    using Dorlavex.Models;
    
    #line 3 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
    
    #line default
    #line hidden
    using Shared.Web.Infrastructure;
    using Dorlavex.Models.Master;
    using Dorlavex.Models.Master.UserPartials;
    
    /// <summary>
    /// View class whose Model is a TextWidgetViewModel; Model.Widget.ID is the only value read from
    /// the model.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class _Page_Views_Dashboard_TextWidget_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.TextWidgetViewModel> {
        
        #line hidden
        public _Page_Views_Dashboard_TextWidget_cshtml() {
        }
        
        /// <summary>
        /// Same cast as the other views: null gives null, and any application type other than
        /// global_asax throws InvalidCastException.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Writes the form as a fixed run of literals. The only outside values are localised
        /// strings through Write, which encodes them, and the widget ID through WriteAttribute.
        /// </summary>
        public override void Execute() {
WriteLiteral("\r\n<div");

WriteLiteral(" class=\"widget-transform-report-dialog\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"form-horizontal\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"col-xs-1\"");

WriteLiteral(" style=\"position: relative; margin-left: 17px\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"radio\"");

WriteLiteral(" title=\"");

            
            #line 7 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
                               // Write encodes the localised title, so a quote in it stays inside
                               // the title attribute.
                               Write(Language.WidgetBorderNone);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(">\r\n                    <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(">\r\n                        <input");

// Both radios share the name widget-border, so a browser lets at most one be selected. Neither is
// written with checked, so none is selected when the form first shows.
WriteLiteral(" name=\"widget-border\"");

WriteLiteral(" type=\"radio\"");

// The values none and solid are what the group reports, whatever language the titles are in.
WriteLiteral(" value=\"none\"");

WriteLiteral("/>\r\n                    </label>\r\n                </div>\r\n            </div>\r\n  " +
"          <div");

WriteLiteral(" class=\"col-xs-1\"");

WriteLiteral(" style=\"position: relative; margin-left: 8px\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"radio\"");

WriteLiteral(" title=\"");

            
            #line 15 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
                               Write(Language.WidgetBorderSolid);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(">\r\n                    <label");

WriteLiteral(" class=\"control-label\"");

WriteLiteral(">\r\n                        <input");

WriteLiteral(" name=\"widget-border\"");

WriteLiteral(" type=\"radio\"");

WriteLiteral(" value=\"solid\"");

WriteLiteral("/>\r\n                    </label>\r\n                </div>\r\n            </div>" +
"\r\n        </div>\r\n        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n            <label");

WriteLiteral(" class=\"control-label col-xs-2\"");

WriteLiteral(">");

            
            #line 23 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
                                        Write(Language.BackgroundColour);

            
            #line default
            #line hidden
WriteLiteral("</label>\r\n            <div");

WriteLiteral(" class=\"col-xs-2\"");

WriteLiteral(">\r\n                <input");

WriteLiteral(" id=\"text-widget-background-colour\"");

// Name and data-name both take the widget ID, so an ID of 42 writes name="42" data-name="42". A
// null ID leaves both attributes out, by the same rule as data-old-value, and a null Widget throws
// NullReferenceException here.
WriteAttribute("name", Tuple.Create(" name=\"", 1383), Tuple.Create("\"", 1402)
            
            #line 25 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
, Tuple.Create(Tuple.Create("", 1388), Tuple.Create<System.Object, System.Int32>(Model.Widget.ID
            
            #line default
            #line hidden
, 1388), false)
);

WriteAttribute("data-name", Tuple.Create(" data-name=\"", 1403), Tuple.Create("\"", 1422)
            
            #line 25 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
              , Tuple.Create(Tuple.Create("", 1415), Tuple.Create<System.Object, System.Int32>(Model.Widget.ID
            
            #line default
            #line hidden
, 1415), false)
);

// data-old-value holds the widget's current colour. Nothing stores a text widget's colours (Widget and
// WidgetXml hold none), so the value is null, and WriteAttribute then leaves the whole attribute out
// rather than writing it empty: scripts must handle a missing data-old-value as well as an empty one.
WriteAttribute("data-old-value", Tuple.Create(" data-old-value=\"", 1423), Tuple.Create("\"", 1481)
, Tuple.Create(Tuple.Create("", 1438), Tuple.Create<System.Object, System.Int32>((string)null
, 1438), false)
);

WriteLiteral(" data-widget=\"colorpicker\"");

WriteLiteral(" type=\"text\"");

WriteLiteral("/>\r\n            </div>\r\n        </div>    \r\n        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n            <label");

WriteLiteral(" class=\"control-label col-xs-2\"");

WriteLiteral(" for=\"input-language\"");

WriteLiteral(">");

            
            #line 31 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
                                                        Write(Language.BorderColour);

            
            #line default
            #line hidden
WriteLiteral(":</label>\r\n            <div");

WriteLiteral(" class=\"col-xs-2\"");

WriteLiteral(">\r\n                <input");

WriteLiteral(" id=\"text-widget-border-colour\"");

// The border colour input takes the same widget ID for name and data-name as the background input,
// so all three colour inputs share one name and differ only by id.
WriteAttribute("name", Tuple.Create(" name=\"", 1840), Tuple.Create("\"", 1859)
            
            #line 33 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
, Tuple.Create(Tuple.Create("", 1845), Tuple.Create<System.Object, System.Int32>(Model.Widget.ID
            
            #line default
            #line hidden
, 1845), false)
);

WriteAttribute("data-name", Tuple.Create(" data-name=\"", 1860), Tuple.Create("\"", 1879)
            
            #line 33 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
              , Tuple.Create(Tuple.Create("", 1872), Tuple.Create<System.Object, System.Int32>(Model.Widget.ID
            
            #line default
            #line hidden
, 1872), false)
);

// Its data-old-value is null as well, so this input also carries no data-old-value attribute.
WriteAttribute("data-old-value", Tuple.Create(" data-old-value=\"", 1880), Tuple.Create("\"", 1935)
, Tuple.Create(Tuple.Create("", 1895), Tuple.Create<System.Object, System.Int32>((string)null
, 1895), false)
);

WriteLiteral(" data-widget=\"colorpicker\"");

WriteLiteral(" type=\"text\"");

// The border colour and highlight inputs carry an inline solid border; the background input has
// none.
WriteLiteral(" style=\"border: solid\"");

WriteLiteral("/>\r\n            </div>\r\n        </div>\r\n        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n            <label");

WriteLiteral(" class=\"control-label col-xs-2\"");

WriteLiteral(" for=\"input-language\"");

WriteLiteral(">");

            
            #line 38 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
                                                        Write(Language.BorderHighlight);

            
            #line default
            #line hidden
WriteLiteral(":</label>\r\n            <div");

WriteLiteral(" class=\"col-xs-2\"");

WriteLiteral(">\r\n                <input");

WriteLiteral(" id=\"text-widget-border-highlight\"");

// As with the other two colour inputs, the highlight input's name and data-name are the widget ID.
WriteAttribute("name", Tuple.Create(" name=\"", 2349), Tuple.Create("\"", 2368)
            
            #line 40 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
, Tuple.Create(Tuple.Create("", 2354), Tuple.Create<System.Object, System.Int32>(Model.Widget.ID
            
            #line default
            #line hidden
, 2354), false)
);

WriteAttribute("data-name", Tuple.Create(" data-name=\"", 2369), Tuple.Create("\"", 2388)
            
            #line 40 "C:\repos\dashboard\Views\Dashboard\TextWidget.cshtml"
              , Tuple.Create(Tuple.Create("", 2381), Tuple.Create<System.Object, System.Int32>(Model.Widget.ID
            
            #line default
            #line hidden
, 2381), false)
);

// The field labelled BorderHighlight is the highlight colour, not a border property.
WriteAttribute("data-old-value", Tuple.Create(" data-old-value=\"", 2389), Tuple.Create("\"", 2448)
, Tuple.Create(Tuple.Create("", 2404), Tuple.Create<System.Object, System.Int32>((string)null
, 2404), false)
);

WriteLiteral(" data-widget=\"colorpicker\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" style=\"border: solid\"");

WriteLiteral("/>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>");

WriteLiteral("    \r\n");

        }
    }
}
#pragma warning restore 1591
