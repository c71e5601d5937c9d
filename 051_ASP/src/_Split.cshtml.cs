namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    
    
    #line 1 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
    using Dorlavex.MultiLingual.LanguageResources;
    
    #line default
    #line hidden
    using Shared.Web.Extensions;

#line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "4.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Administration/Views/Shared/_Split.cshtml")]
    public partial class _Page_Areas_Administration_Views_Shared__Split_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Areas_Administration_Views_Shared__Split_cshtml()
        {
        }
        protected ASP.global_asax ApplicationInstance
        {
            get
            {
                return ((ASP.global_asax)(Context.ApplicationInstance));
            }
        }
        public override void Execute()
        {
WriteLiteral("\r\n<div data-id=\"divDatabaseRestriction\">\r\n    <div id=\"toolbar\">\r\n        <div class=\"toolbar left\" style=\"clear: left;\">\r\n            ");


WriteLiteral("\r\n            <div class=\"btn-group\"");


            
            #line 12 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("title", Tuple.Create(" title=\"", 318), Tuple.Create("\"", 348), Tuple.Create(Tuple.Create("", 326), Tuple.Create<System.Object, System.Int32>(Language.Sub_Database, 326), false));

            
            #line default
            #line hidden
WriteLiteral(" data-id=\"dsSubDatabase\" data-help=\"Administration_Split_SubDatabase\" ");


            
            #line 12 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
                                                                                                           Write(Html.Hide());

            
            #line default
            #line hidden
WriteLiteral(">\r\n                <button class=\"btn btn-default dropdown-toggle\" data-toggle=\"dropdown\" i" +
"d=\"btnSubDatabase\">");


            
            #line 13 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
                                                                                                              Write(Language.Sub_Database);

            
            #line default
            #line hidden
WriteLiteral(" <span class=\"caret\"></span></button>\r\n                <ul class=\"dropdown-menu\" data-" +
"sub-databases=\"data-sub-databases\"></ul>\r\n            </div>\r\n            ");


WriteLiteral("\r\n            <div class=\"btn-group\"");


            
            #line 18 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("title", Tuple.Create(" title=\"", 827), Tuple.Create("\"", 855), Tuple.Create(Tuple.Create("", 835), Tuple.Create<System.Object, System.Int32>(Language.Dimensions, 835), false));

            
            #line default
            #line hidden
WriteLiteral(" data-id=\"dlDimension\" data-help=\"Administration_Split_Dimensions\">\r\n           " +
"     <button class=\"btn btn-default dropdown-toggle\" data-toggle=\"dropdown\" id=" +
"\"btnDimension\">\r\n");


WriteLiteral("                    ");


            
            #line 20 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
               Write(Language.Dimensions);

            
            #line default
            #line hidden
WriteLiteral(" \r\n                    <span class=\"text-light\" name=\"counter-dimension\"></span> \r\n");


WriteLiteral("                    <span class=\"caret\"></span>\r\n                </button>\r\n   " +
"             <ul class=\"dropdown-menu\" data-dimensions=\"data-dimensions\"></ul>\r\n     " +
"       </div>\r\n            ");


WriteLiteral("\r\n            <div class=\"btn-group\"");


            
            #line 28 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("title", Tuple.Create(" title=\"", 1447), Tuple.Create("\"", 1472), Tuple.Create(Tuple.Create("", 1455), Tuple.Create<System.Object, System.Int32>(Language.Streams, 1455), false));

            
            #line default
            #line hidden
WriteLiteral(" data-id=\"dlStreams\" data-help=\"Administration_Split_Streams\">\r\n                <" +
"button class=\"btn btn-default dropdown-toggle\" data-toggle=\"dropdown\" id=\"btnS" +
"treams\">\r\n");


WriteLiteral("                    ");


            
            #line 30 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
               Write(Language.Streams);

            
            #line default
            #line hidden
WriteLiteral(" \r\n                    <span class=\"text-light\" name=\"counter-streams\"></span> \r\n " +
"                   <span class=\"caret\"></span>\r\n                </button>\r\n      " +
"          <ul class=\"dropdown-menu\" data-streams=\"data-streams\"></ul>\r\n            <" +
"/div>\r\n            ");


WriteLiteral("\r\n            <div class=\"btn-group\"");


            
            #line 37 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("title", Tuple.Create(" title=\"", 2047), Tuple.Create("\"", 2073), Tuple.Create(Tuple.Create("", 2055), Tuple.Create<System.Object, System.Int32>(Language.Measures, 2055), false));

            
            #line default
            #line hidden
WriteLiteral(" data-id=\"dlMeasures\" data-help=\"Administration_Split_Measures\">\r\n            " +
"    <button class=\"btn btn-default dropdown-toggle\" data-toggle=\"dropdown\" id=\"" +
"btnMeasures\">\r\n");


WriteLiteral("                    ");


            
            #line 39 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
               Write(Language.Measures);

            
            #line default
            #line hidden
WriteLiteral(" \r\n                    <span class=\"text-light\" name=\"counter-measures\"></span> \r\n" +
"                    <span class=\"caret\"></span>\r\n                </button>\r\n          " +
"      <ul class=\"dropdown-menu\" data-measures=\"data-measures\"></ul>\r\n            </div>\r" +
"\n        </div>\r\n\r\n        <div class=\"toolbar right\" data-id=\"divOwnButtons\" ");


            
            #line 46 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
                                                                       Write(Html.Hide());

            
            #line default
            #line hidden
WriteLiteral(">\r\n            <button class=\"btn btn-danger\" data-id=\"btnDelete\" data-help=\"Administr" +
"ation_Split_Delete\">");


            
            #line 47 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
                                                                                                  Write(Language.Delete);

            
            #line default
            #line hidden
WriteLiteral("</button>\r\n            <button class=\"btn btn-danger\" data-id=\"btnClear\" data-help=\"Admi" +
"nistration_Split_Clear\">");


            
            #line 48 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
                                                                                                Write(Language.Clear);

            
            #line default
            #line hidden
WriteLiteral("</button>\r\n        </div>\r\n    </div>\r\n    <div class=\"filter left\">\r\n        <div " +
"class=\"btn-group\" data-id=\"dsDimension\" data-value=\"\"");


            
            #line 51 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("title", Tuple.Create(" title=\"", 3015), Tuple.Create("\"", 3042), Tuple.Create(Tuple.Create("", 3023), Tuple.Create<System.Object, System.Int32>(Language.Dimension, 3023), false));

            
            #line default
            #line hidden
WriteLiteral(" data-help=\"Administration_Split_DimensionList\">\r\n            <button class=\"btn b" +
"tn-default dropdown-toggle\" data-toggle=\"dropdown\"><span class=\"caret\"></spa" +
"n></button>\r\n            <ul class=\"dropdown-menu\" style=\"overflow-y: auto;\"></u" +
"l>\r\n        </div>\r\n        <div class=\"btn-group\" data-id=\"dsNew\"");


            
            #line 56 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("title", Tuple.Create(" title=\"", 3347), Tuple.Create("\"", 3368), Tuple.Create(Tuple.Create("", 3355), Tuple.Create<System.Object, System.Int32>(Language.New, 3355), false));

            
            #line default
            #line hidden
WriteLiteral(">\r\n            <button class=\"btn btn-success btn-ico dropdown-toggle\" data-id=\"btnNe" +
"w\"><i class=\"ico-plus\"></i></button>\r\n        </div>\r\n        <button class=\"btn btn-default\" data-id=\"btnAndOr\" data-help=\"Administratio" +
"n_Split_AndOr\">");


            
            #line 61 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
                                                                                              Write(Language.And);

            
            #line default
            #line hidden
WriteLiteral("</button>\r\n    </div>\r\n</div>\r\n\r\n<div data-template=\"selection-line\">\r\n    <div cla" +
"ss=\"selection-line\" data-dimension=\"{{dimension}}\">\r\n        <button class=\"btn" +
" btn-danger btn-ico\" data-id=\"btnClear\"");


            
            #line 65 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("title", Tuple.Create(" title=\"", 3820), Tuple.Create("\"", 3843), Tuple.Create(Tuple.Create("", 3828), Tuple.Create<System.Object, System.Int32>(Language.Clear, 3828), false));

            
            #line default
            #line hidden
WriteLiteral(">X</button>\r\n        <button class=\"btn btn-default\" data-toggle=\"dropdown\" dis" +
"abled data-id=\"btnType\">");


            
            #line 66 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
                                                                                        Write(Language.Type);

            
            #line default
            #line hidden
WriteLiteral("</button>\r\n        <button class=\"btn btn-default\" data-id=\"btnGroupAndOr\">");


            
            #line 68 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
                                                                  Write(Language.And);

            
            #line default
            #line hidden
WriteLiteral("</button>\r\n        <button class=\"btn btn-default\" data-id=\"measure\"");


            
            #line 69 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("title", Tuple.Create(" title=\"", 4117), Tuple.Create("\"", 4142), Tuple.Create(Tuple.Create("", 4125), Tuple.Create<System.Object, System.Int32>(Language.Measure, 4125), false));

            
            #line default
            #line hidden
WriteLiteral("></button>\r\n        <div class=\"btn-group\" data-id=\"property\" data-value=\"\"");


            
            #line 70 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("title", Tuple.Create(" title=\"", 4218), Tuple.Create("\"", 4244), Tuple.Create(Tuple.Create("", 4226), Tuple.Create<System.Object, System.Int32>(Language.Property, 4226), false));

            
            #line default
            #line hidden
WriteLiteral(">\r\n            <button class=\"btn btn-default dropdown-toggle\" data-toggle=\"dropd" +
"own\">");


            
            #line 71 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
                                                                    Write(Language.Property);

            
            #line default
            #line hidden
WriteLiteral(" <span class=\"caret\"></span></button>\r\n            <ul class=\"dropdown-menu\"></" +
"ul>\r\n        </div>\r\n        <div class=\"btn-group\" data-id=\"searchtype\" data-v" +
"alue=\"None\"");


            
            #line 74 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("title", Tuple.Create(" title=\"", 4518), Tuple.Create("\"", 4546), Tuple.Create(Tuple.Create("", 4526), Tuple.Create<System.Object, System.Int32>(Language.SearchType, 4526), false));

            
            #line default
            #line hidden
WriteLiteral(">\r\n            <button class=\"btn btn-default dropdown-toggle\" data-toggle=\"dropd" +
"own\">");


            
            #line 75 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
                                                                    Write(Language.EqualTo);

            
            #line default
            #line hidden
WriteLiteral(" <span class=\"caret\"></span></button>\r\n            <ul class=\"dropdown-menu\">\r\n    " +
"            <li data-value=\"Equals\"><a>");


            
            #line 77 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
                                               Write(Language.EqualTo);

            
            #line default
            #line hidden
WriteLiteral("</a></li>\r\n                <li data-value=\"NotEquals\"><a>");


            
            #line 78 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
                                          Write(Language.NotEqualTo);

            
            #line default
            #line hidden
WriteLiteral("</a></li>\r\n            </ul>\r\n        </div>\r\n        <input class=\"form-control\" " +
"type=\"text\" data-id=\"search1\" value=\"\" title=\"{{user:Territory}} or {{user:Group}}\"");


            
            #line 80 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("placeholder", Tuple.Create(" placeholder=\"", 5031), Tuple.Create("\"", 5063), Tuple.Create(Tuple.Create("", 5045), Tuple.Create<System.Object, System.Int32>(Language.Search, 5045), false), Tuple.Create(Tuple.Create(" ", 5061), Tuple.Create("1", 5062), true));

            
            #line default
            #line hidden
WriteLiteral(" data-help=\"Administration_Split_Inpu" +
"t\" />\r\n        <button class=\"btn btn-default btn-ico\" data-id=\"btnChoose\"");


            
            #line 81 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("title", Tuple.Create(" title=\"", 5175), Tuple.Create("\"", 5199), Tuple.Create(Tuple.Create("", 5183), Tuple.Create<System.Object, System.Int32>(Language.Choose, 5183), false));

            
            #line default
            #line hidden
WriteLiteral(">...</button>\r\n        <label class=\"error\"></label>\r\n    </div>\r\n</div>\r\n\r\n<div" +
" data-template=\"selection-datapoint\">\r\n    <div class=\"selection-datapoint\">\r\n   " +
"     <button class=\"btn btn-danger btn-ico\" data-id=\"btnClear\"");


            
            #line 85 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("title", Tuple.Create(" title=\"", 5423), Tuple.Create("\"", 5446), Tuple.Create(Tuple.Create("", 5431), Tuple.Create<System.Object, System.Int32>(Language.Clear, 5431), false));

            
            #line default
            #line hidden
WriteLiteral(">X</button>\r\n        <button class=\"btn btn-default btn-ico\" data-id=\"btnIndex\" disa" +
"bled></button>\r\n        <button class=\"btn btn-default\" data-id=\"btnMeasure\"");


            
            #line 87 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("title", Tuple.Create(" title=\"", 5607), Tuple.Create("\"", 5632), Tuple.Create(Tuple.Create("", 5615), Tuple.Create<System.Object, System.Int32>(Language.Measure, 5615), false));

            
            #line default
            #line hidden
WriteLiteral("></button>\r\n        <div class=\"btn-group\" data-id=\"dsProperty\" data-value=\"\"");


            
            #line 88 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
WriteAttribute("title", Tuple.Create(" title=\"", 5710), Tuple.Create("\"", 5736), Tuple.Create(Tuple.Create("", 5718), Tuple.Create<System.Object, System.Int32>(Language.Property, 5718), false));

            
            #line default
            #line hidden
WriteLiteral(">\r\n            <button class=\"btn btn-default dropdown-toggle\" data-toggle=\"dropd" +
"own\">");


            
            #line 89 "..\..\..\Areas\Administration\Views\Shared\_Split.cshtml"
                                                                    Write(Language.Property);

            
            #line default
            #line hidden
WriteLiteral(" <span class=\"caret\"></span></button>\r\n            <ul class=\"dropdown-menu\"></ul>" +
"\r\n        </div>\r\n    </div>\r\n</div>");


        }
    }
}
#pragma warning restore 1591
