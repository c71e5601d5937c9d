/*
 * Renders inline script blocks that expose server-side view model data to client code as global
 * JavaScript variables. RenderStandardViewModelVariables first writes the whole block from
 * RenderBaseStandardViewModelVariables, then opens a second script element for the area name and
 * accessible users. Each value is serialized with Json.NET, passed through
 * SafelyBootstrapJsonString and written inside a script tag opened by WriteScriptOpenTag with a
 * nonce from the current request. Each block writes the unescape helper function before its
 * bootstrapped values.
 */
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Dorlavex.Branding;
using Dorlavex.Identity;
using Dorlavex.ViewModels;
using Shared;
using Dorlavex;
using Shared.Web.Extensions;

namespace ASP
{
    public class StandardViewHelpers : HelperPage
    {
        public static HelperResult RenderBaseStandardViewModelVariables(HtmlHelper Html, BaseStandardViewModel Model, IGlobalIdentifierLookup globalIdentifierLookup)
        {
            return new HelperResult(writer =>
            {
                WriteScriptOpenTag(writer);
                WriteLiteralTo(writer, "        ");
                WriteTo(writer, Html.UnescapeHtmlForSafelyBootstrappedJsonStringFunction());

                // Key values start from camel-cased property names, and
                // GlobalIdentifierConverter.AsSerializerSettings then builds the final settings
                // from the lookup and that base.
                var viewModelSettings = GlobalIdentifierConverter.AsSerializerSettings(
                    globalIdentifierLookup,
                    new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                WriteLiteralTo(writer, "\r\n\r\n        var _VIEW_MODEL = ");
                WriteTo(writer, Html.SafelyBootstrapJsonString(JsonConvert.SerializeObject(Model.KeyValues, Formatting.None, viewModelSettings)));
                WriteLiteralTo(writer, ";\r\n\r\n");

                if (Model.CurrentUser != null)
                {
                    // The current user keeps dictionary keys as they are while camel-casing
                    // properties; a null user becomes an empty object literal, so _USER is defined
                    // in both branches.
                    var currentUserContractResolver = new JsonSerializerSettings { ContractResolver = new CamelCaseExceptDictionaryKeysResolver() };
                    var currentUser = Html.SafelyBootstrapJsonString(JsonConvert.SerializeObject(Model.CurrentUser, Formatting.None, currentUserContractResolver));
                    WriteLiteralTo(writer, "            \r\n                var _USER = ");
                    WriteTo(writer, currentUser);
                    WriteLiteralTo(writer, ";\r\n            \r\n");
                }
                else
                {
                    WriteLiteralTo(writer, "            \r\n                var _USER = { };\r\n            \r\n");
                }

                WriteLiteralTo(writer, "\r\n");

                // As with _USER, a null AppSettings still defines APP_SETTINGS as an empty object.
                if (Model.AppSettings != null)
                {
                    var appSettingsContractResolver = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
                    var appSettings = Html.SafelyBootstrapJsonString(JsonConvert.SerializeObject(Model.AppSettings, Formatting.None, appSettingsContractResolver));
                    WriteLiteralTo(writer, "            \r\n                var APP_SETTINGS = ");
                    WriteTo(writer, appSettings);
                    WriteLiteralTo(writer, ";\r\n            \r\n");
                }
                else
                {
                    WriteLiteralTo(writer, "            \r\n                var APP_SETTINGS = { };\r\n            \r\n");
                }

                // IsEmbedded is true only when the "IsHome" key exists and its value unboxes to
                // true; a value there that is not a bool throws InvalidCastException. The two
                // brand flags compare the constant brand's name against fixed strings.
                var navHeader = new
                {
                    PageTitle = Model.PageTitle,
                    IsEmbedded = Model.KeyValues.ContainsKey("IsHome") && (bool)Model.KeyValues["IsHome"],
                    IsAdvent = new ConstantBrandProvider().GetBrand().Name == "Epicor",
                    IsBugReportEnabled = new ConstantBrandProvider().GetBrand().Name != "Dorlavex"
                };

                WriteLiteralTo(writer, "\r\n            \r\n                var NAV_HEADER = ");
                WriteTo(writer, Html.SafelyBootstrapJsonString(JsonConvert.SerializeObject(
                    navHeader,
                    Formatting.None,
                    new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() })));
                WriteLiteralTo(writer, ";\r\n            \r\n\r\n    </script>\r\n");
            });
        }

        public static HelperResult RenderStandardViewModelVariables(HtmlHelper Html, StandardViewModel Model, IGlobalIdentifierLookup globalIdentifierLookup)
        {
            return new HelperResult(writer =>
            {
                // The base block closes its own script tag, so this method emits two separate
                // script elements, each opened with a nonce.
                WriteTo(writer, RenderBaseStandardViewModelVariables(Html, Model, globalIdentifierLookup));
                WriteScriptOpenTag(writer);
                WriteLiteralTo(writer, "        var APPLICATION_AREA = \"");
                // WriteTo HTML-encodes the area name before it lands inside the JavaScript string
                // literal.
                WriteTo(writer, Model.Area.ToString());
                WriteLiteralTo(writer, "\";\r\n\r\n        ");
                WriteTo(writer, Html.UnescapeHtmlForSafelyBootstrappedJsonStringFunction());
                WriteLiteralTo(writer, "\r\n\r\n");

                // DefaultContractResolver keeps property names as declared, unlike the camel-cased
                // variables in the base block.
                var acccessibleUsers = Html.SafelyBootstrapJsonString(JsonConvert.SerializeObject(Model.AccessibleUsers, Formatting.None, new JsonSerializerSettings { ContractResolver = new DefaultContractResolver() }));
                WriteLiteralTo(writer, "            \r\n                var _ACCESSIBLE_USERS = ");
                WriteTo(writer, acccessibleUsers);
                WriteLiteralTo(writer, ";\r\n            \r\n\r\n    </script>\r\n");
            });
        }

        /// <summary>
        /// Reads the nonce from HttpContext.Current, so it needs an active request; the nonce lets
        /// the inline script pass a content security policy.
        /// </summary>
        private static void WriteScriptOpenTag(TextWriter writer)
        {
            WriteLiteralTo(writer, "    <script nonce=\"");
            WriteTo(writer, HttpContext.Current.GetNonce());
            WriteLiteralTo(writer, "\">\r\n");
        }
    }
}
