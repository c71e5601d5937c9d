/*
 * Renders server-side HTML fragments for the application's page shell: the page title, the top
 * menu bar, typed form inputs for query parameters, the password policy list, and client-side
 * template and dialog markup. Each public helper returns a HelperResult that wraps a lambda, so no
 * HTML is produced until the Razor view renders that result into its writer. Dynamic text goes
 * through WriteTo, which HTML-encodes it, while fixed markup goes through WriteLiteralTo
 * unchanged. The private writers at the end build attributes, nonce-stamped script openings,
 * action menu items and policy bullets for the public helpers. Several helpers read
 * HttpContext.Current, so they must render inside a live request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;
using Dorlavex.Extensions;
using Dorlavex.Models.Master;
using Dorlavex.ViewModels;
using Shared.Extensions;
using Shared.Web.Extensions;
using AppContext = Dorlavex.AppContext;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;

namespace ASP
{
    /// <summary>
    /// Static helper class built on the Web Pages HelperPage base, whose static WriteTo and
    /// WriteLiteralTo methods every helper below uses to emit markup.
    /// </summary>
    public class UI : HelperPage
    {
        /// <summary>
        /// Writes the left-aligned title block only when the flag is true. HeaderCentre uses the
        /// opposite test, so for any flag value exactly one of the two helpers emits a title.
        /// </summary>
        public static HelperResult HeaderLeft(bool reactHomePageFeatureFlag, string pageTitle, string titleIcon = "")
        {
            // The lambda runs when the HelperResult is rendered, not when HeaderLeft is called, so
            // the flag and title are captured by the closure until then.
            return new HelperResult(writer =>
            {
                if (reactHomePageFeatureFlag == true)
                {
                    WriteLiteralTo(writer, "        <div class=\"page-title left-page-title\"><i");
                    // Appending " title-icon" means the class attribute is never empty. With the
                    // default titleIcon of "" it renders as class=" title-icon".
                    WriteAttributeValue(writer, "class", titleIcon + " title-icon");
                    WriteLiteralTo(writer, "></i><p class=\"page-title-text\">");
                    WriteTo(writer, pageTitle);
                    WriteLiteralTo(writer, "</p></div>\r\n");
                }
            });
        }

        public static HelperResult HeaderCentre(bool reactHomePageFeatureFlag, string pageTitle, string titleIcon = "")
        {
            return new HelperResult(writer =>
            {
                // The mirror image of HeaderLeft's test: the centred title is the layout used when
                // the flag is off.
                if (reactHomePageFeatureFlag == false)
                {
                    WriteLiteralTo(writer, "        <div class=\"page-title\"><i");
                    WriteAttributeValue(writer, "class", titleIcon + " title-icon");
                    WriteLiteralTo(writer, "></i><p class=\"page-title-text\">");
                    WriteTo(writer, pageTitle);
                    WriteLiteralTo(writer, "</p></div>\r\n");
                }
            });
        }

        public static HelperResult GlobalNavigation(bool reactHomePageFeatureFlag)
        {
            return new HelperResult(writer =>
            {
                // Needs the flag, an authenticated user, and an authentication type other than the
                // literal "Anonymous". An authenticated identity whose type is "Anonymous" still
                // gets no navigation container.
                if (reactHomePageFeatureFlag == true && (HttpContext.Current.User.Identity.IsAuthenticated && HttpContext.Current.User.Identity.AuthenticationType != "Anonymous"))
                {
                    // Only an empty container with an id is written here, so whatever fills it has
                    // to find it by that id.
                    WriteLiteralTo(writer, "            <div class=\"global-navigation\" id=\"globalNavigationContainer\" data-help=\"GlobalNavigation\"></div>\r\n");
                }
            });
        }

        public static HelperResult CollabPanel()
        {
            return new HelperResult(writer =>
            {
                // Writes a fixed comment panel with one active tab. Only the tab label is
                // localised and encoded. The new-comment and existing-comments areas are written
                // empty.
                WriteLiteralTo(writer, @"    <div id=""collabPanel"">
        <div data-id=""collabPanelContent"">
            <div data-id=""controls"">
                <div data-id=""icons"">
                    <a id=""aClosePanel""><i class=""ico-cross""> </i></a>
                </div>
                <ul id=""collab-panel-tabs"" class=""nav nav-tabs"">
                    <li class=""active""><a href=""#tab_comment"" data-toggle=""tab""><i class=""ico-comment ico24""></i><p id=""pTabLabelComments"">");
                WriteTo(writer, LanguageResources.Language.Comments);
                WriteLiteralTo(writer, @"</p></a> </li>
                </ul>
            </div>
            <div data-id=""content"">
                <div id=""collab-tab-content"" class=""tab-content dorlavex-tab-content noselect"">
                    <div class=""tab-pane fade in active"" id=""tab_comment"">
                        <div class=""new-comment"">
                        </div>
                        <div class=""existing-comments"">
                        </div>
                    </div>
                </div>
            </div>
        </div>
    </div>
");
            });
        }

        /// <summary>
        /// Builds the right-hand toolbar. Because each block carries pull-right (float: right),
        /// blocks written earlier sit further to the right. Reordering the writes below therefore
        /// changes the on-screen order. A null area is treated like any non-administration area,
        /// since the lifted != comparison with Area.Administration is true for null.
        /// </summary>
        public static HelperResult MenuBar(UrlHelper url, HtmlHelper html, bool isUserSignedIn, bool newNavigationSwitchFeatureFlag, bool isError = false, Area? area = null)
        {
            return new HelperResult(writer =>
            {
                var master = DorlavexMaster.Instance();
                var version = string.Join(".", "24.4.9.2".Split('.').Take(3));

                var showAdvancedMenu = false;
                var showFinancialStatementsLink = false;
                var showBudgets = false;
                var showCalendars = false;
                var showInAppCampaignLink = false;

                // The application context supplies the licence switches, the campaign setting and
                // the global id lookup used further down.
                var appContext = AppContext.GetOrCreateFromCurrentHttpContext();
                var licenceSettingContext = appContext.Master.LicenceSettings;

                // The financial statements licence is read for every user. It is only passed on to
                // the profile lookup below, which happens just for signed-in users.
                showFinancialStatementsLink = licenceSettingContext.Licence_Financial_Statements;
                if (isUserSignedIn)
                {
                    showBudgets = licenceSettingContext.Licence_Budgeting_And_Forecasting;
                    // Checks whether the current absolute URL contains "SeasonalCalendars". A null
                    // Url is treated as "" and gives false. Because this runs only when the user
                    // is signed in, a signed-out user always gets the ordinary feedback container
                    // at the end.
                    showCalendars = (HttpContext.Current.Request.Url?.AbsoluteUri ?? "").Contains("SeasonalCalendars");
                }

                showInAppCampaignLink = appContext.Settings.IsInAppCampaignEnabled;

                if (isUserSignedIn)
                {
                    // The profile is looked up with the two licence flags; only its SaveDashboard
                    // switch is used here.
                    var profile = master.User.GetProfileOrDefault(showFinancialStatementsLink, showBudgets);
                    // ReadyDatabaseIDs runs before the Any check on the next line, which calls
                    // master.DatabaseIsReady on each of the user's databases. Any returns false
                    // for a user with no databases, which hides the advanced menu.
                    master.ReadyDatabaseIDs();
                    var databasesAreReady = master.User.UserDatabases.Any(ud => master.DatabaseIsReady(ud.Database));
                    // The advanced "new" menu needs all four conditions. The "== false" tests make
                    // a null Browser or null UserAgent count as failing, so a request with no user
                    // agent never gets the menu. A user agent containing "android" in any letter
                    // case also blocks it.
                    showAdvancedMenu = profile.SaveDashboard
                        && HttpContext.Current.Request.Browser?.IsMobileDevice == false
                        && HttpContext.Current.Request.UserAgent?.ToLower().Contains("android") == false
                        && databasesAreReady;

                    WriteLiteralTo(writer, "        <div class=\"btn-group break-left dropdown toolbar-item pull-right prof-pic\" id=\"divMenuBarProfilePicture\">\r\n");
                    WriteLiteralTo(writer, "            <a class=\"dropdown-toggle\" data-toggle=\"dropdown\" href=\"#\">\r\n                ");
                    // Renders the signed-in user's 30-pixel profile picture as the dropdown
                    // toggle, using the global id lookup to identify the user.
                    WriteTo(writer, html.RenderProfilePicture(master.User.ID, appContext.GlobalIdentifierLookup, master, size: 30, id: "imgMenuBarProfilePicture"));
                    WriteLiteralTo(writer, "\r\n            </a>\r\n            <ul class=\"dropdown-menu pull-right\">\r\n");
                    if (newNavigationSwitchFeatureFlag == true)
                    {
                        WriteLiteralTo(writer, "                    <li><div id=\"new-navigation-switch\"></div></li>\r\n");
                    }
                    // In the administration area the settings, "what's new" and normal sign-out
                    // entries are left out. The administration branch further down writes its own
                    // sign-out entry instead.
                    if (area != Area.Administration)
                    {
                        WriteLiteralTo(writer, "                    <li><a");
                        // new { library = "" } supplies an empty library route value to the
                        // Settings action URL.
                        WriteAttributeValue(writer, "href", url.Action("Settings", "Home", new { library = "" }));
                        WriteLiteralTo(writer, "><i class=\"ico-settings\"></i>");
                        WriteTo(writer, LanguageResources.Language.Settings);
                        WriteLiteralTo(writer, "</a></li>\r\n");
                    }
                    // The desktop-view toggle is written in every area. The visible-xs-device
                    // class suggests it is meant for small-screen devices.
                    WriteLiteralTo(writer, "                <li class=\"visible-xs-device\"><a id=\"aFullViewToggle\"><i class=\"ico-expand\"></i>");
                    WriteTo(writer, LanguageResources.Language.DesktopView);
                    WriteLiteralTo(writer, "</a></li>\r\n");
                    if (area != Area.Administration)
                    {
                        WriteLiteralTo(writer, "                    <li><a href=\"https://docs.example/wiki/spaces/userdoc/pages/590137\" target=\"_blank\"><i class=\"ico-info\"></i>");
                        // Fills the version placeholder of the localised "what's new" format
                        // string with the three-part version computed above.
                        WriteTo(writer, string.Format(LanguageResources.Language.WhatsNewIn_, version));
                        WriteLiteralTo(writer, "</a></li>\r\n");
                    }
                    if (area != Area.Administration)
                    {
                        WriteLiteralTo(writer, "                    <li><a");
                        WriteAttributeValue(writer, "href", url.Action("SignOut", "Security", new { returnPath = "" }));
                        WriteLiteralTo(writer, "><i class=\"ico-signout\"></i>");
                        WriteTo(writer, LanguageResources.Language.SignOut);
                        WriteLiteralTo(writer, "</a></li>\r\n");
                    }
                    if (area == Area.Administration)
                    {
                        WriteLiteralTo(writer, "                    <li><a");
                        // The administration sign-out clears the area route value, so the link
                        // resolves outside the administration area, and it passes a fixed
                        // returnPath.
                        WriteAttributeValue(writer, "href", url.Action("SignOut", "Security", new { area = "", returnPath = "/Rebates/Home" }));
                        WriteLiteralTo(writer, "><i class=\"ico-signout\"></i>");
                        WriteTo(writer, LanguageResources.Language.SignOut);
                        WriteLiteralTo(writer, "</a></li>\r\n");
                    }
                    WriteLiteralTo(writer, "            </ul>\r\n        </div>\r\n");
                }
                // The help toggle is left out only when the user is signed out and the page is an
                // error page. A signed-in user on an error page still gets it.
                if (isUserSignedIn || !isError)
                {
                    WriteLiteralTo(writer, "        <a class=\"break-left toolbar-item pull-right\" id=\"btnHelpToggle\" data-help=\"HelpButton\" href=\"#\"><i class=\"ico-help ico14\"></i></a>\r\n");
                }
                if (isUserSignedIn)
                {
                    // None of the action, advanced, comment, licence, notification or build-status
                    // blocks are written in the administration area.
                    if (area != Area.Administration)
                    {
                        WriteLiteralTo(writer, "        <div class=\"btn-group break-left dropdown toolbar-item pull-right\" id=\"actionMenu\">\r\n");
                        WriteLiteralTo(writer, "            <a class=\"dropdown-toggle\" data-help=\"ActionsMenu\" data-toggle=\"dropdown\" href=\"#\"><i class=\"ico-favourite ico14\"></i></a>\r\n");
                        WriteLiteralTo(writer, "            <ul class=\"dropdown-menu pull-right\">\r\n");
                        // Each action entry is written through WriteActionMenuItem, and each
                        // carries html.Hide()'s markup. SaveFavourite and SubscribeDashboard
                        // differ in key but Subscribe and SubscribeDashboard share one help key
                        // and one label.
                        WriteActionMenuItem(writer, html, "SaveFavourite", "Actions_Query_SaveFavorite", LanguageResources.Language.SaveFavourite);
                        WriteActionMenuItem(writer, html, "SaveAsFavourite", "Actions_Query_SaveAsFavorite", LanguageResources.Language.SaveAsFavourite);
                        WriteActionMenuItem(writer, html, "AddToDashboard", "Actions_Query_AddToDashboard", LanguageResources.Language.AddToDashboard);
                        WriteActionMenuItem(writer, html, "CreateAlert", "Actions_Query_CreateAlert", LanguageResources.Language.CreateAlert);
                        WriteActionMenuItem(writer, html, "SetAsHomeDashboard", "Actions_Dashboard_SetAsHome", LanguageResources.Language.SetAsHomeDashboard);
                        WriteActionMenuItem(writer, html, "UnsetAsHomeDashboard", "Actions_Dashboard_UnsetAsHome", LanguageResources.Language.UnsetHomeDashboard);
                        WriteActionMenuItem(writer, html, "SetDefaultView", "Actions_SetDefaultView", LanguageResources.Language.SetDefaultView);
                        WriteActionMenuItem(writer, html, "Designer", "Actions_Query_Design", LanguageResources.Language.Design);
                        WriteActionMenuItem(writer, html, "Comment", "Actions_Comment", LanguageResources.Language.Comment);
                        WriteActionMenuItem(writer, html, "Subscribe", "Actions_Subscribe", LanguageResources.Language.Subscribe);
                        WriteActionMenuItem(writer, html, "SubscribeDashboard", "Actions_Subscribe", LanguageResources.Language.Subscribe);
                        WriteActionMenuItem(writer, html, "Statements", "Actions_Statements", LanguageResources.Language.Statements);
                        WriteActionMenuItem(writer, html, "BudgetsAndForecasts", "Actions_BudgetsAndForecasts", LanguageResources.Language.BudgetsAndForecasts);
                        // The divider and "recent" header close the action list. They are tagged
                        // with data-id values, and no recent items are written here.
                        WriteLiteralTo(writer, "                <li class=\"divider\" role=\"separator\" data-id=\"divRecent\"></li>\r\n");
                        WriteLiteralTo(writer, "                <li class=\"dropdown-header\" data-id=\"headerRecent\">");
                        WriteTo(writer, LanguageResources.Language.Recent);
                        WriteLiteralTo(writer, "</li>\r\n            </ul>\r\n        </div>\r\n");
                        // Only when showAdvancedMenu passed all its checks is the "new" menu
                        // written, and it offers a single "new dashboard" entry keyed
                        // NewDashboard.
                        if (showAdvancedMenu)
                        {
                            WriteLiteralTo(writer, "            <div class=\"btn-group break-right dropdown toolbar-item pull-right\" id=\"addEntityMenu\">\r\n");
                            WriteLiteralTo(writer, "                <a class=\"dropdown-toggle\" data-help=\"AddEntityButton\" data-toggle=\"dropdown\" href=\"#\"><i class=\"ico-plus-circle ico14\"></i></a>\r\n");
                            WriteLiteralTo(writer, "                <ul class=\"dropdown-menu pull-right\">\r\n");
                            WriteLiteralTo(writer, "                    <li class=\"dropdown-header\" data-id=\"headerNewEntity\">");
                            WriteTo(writer, LanguageResources.Language.New);
                            WriteLiteralTo(writer, "</li>\r\n                    <li data-key=\"NewDashboard\" data-help=\"AddEntity_NewDashboard\" data-help-position=\"left\"><a><i class=\"ico-dashboard ico14\"></i>");
                            WriteTo(writer, LanguageResources.Language.Dashboard);
                            WriteLiteralTo(writer, "</a></li>\r\n                </ul>\r\n            </div>\r\n");
                        }
                        // The comment button is left out on error pages. Its container carries
                        // html.Hide()'s markup, like the action items.
                        if (!isError)
                        {
                            WriteLiteralTo(writer, "            <div class=\"break-left toolbar-item pull-right\" id=\"collabControls\" ");
                            WriteTo(writer, html.Hide());
                            WriteLiteralTo(writer, ">\r\n                <a href=\"#\" id=\"commentButton\" data-help=\"CommentIcon\"><i class=\"ico-comment ico14\"></i></a>\r\n            </div>\r\n");
                        }
                        if (area != Area.Administration)
                        {
                            if (area != Area.License)
                            {
                                // Compares the licence name with the exact, case-sensitive string
                                // "Viewer". The badge is also suppressed in the License area.
                                if (master.User.DorlavexLicence == "Viewer")
                                {
                                    WriteLiteralTo(writer, "            <div class=\"break-left viewer-title pull-right\" id=\"viewerLicenceNotification\" data-help-position=\"bottom bottom-right\">\r\n                <p>");
                                    WriteTo(writer, LanguageResources.Language.Viewer);
                                    WriteLiteralTo(writer, "</p>\r\n            </div>\r\n");
                                }
                            }

                            // The notification bell is written with display:none and an empty
                            // count element, so it starts invisible on every page that includes
                            // it.
                            WriteLiteralTo(writer, "        <div class=\"break-left toolbar-item pull-right\" id=\"dapNotifications\" style=\"display:none;\">\r\n");
                            WriteLiteralTo(writer, "            <a href=\"#\" data-help=\"NotificationsIcon\" title=\"Notification\">\r\n");
                            WriteLiteralTo(writer, "                <i class=\"fa fa-bell ico14\"></i>\r\n");
                            WriteLiteralTo(writer, "                <div id=\"notification-count\" class=\"notification-dot\"></div>\r\n");
                            WriteLiteralTo(writer, "            </a>\r\n        </div>\r\n");

                            if (showInAppCampaignLink)
                            {
                                WriteLiteralTo(writer, "            <script");
                                // The nonce attribute lets this external script load under a
                                // nonce-based Content Security Policy. WriteAttributeValue drops
                                // the attribute entirely if GetNonce returns null.
                                WriteAttributeValue(writer, "nonce", HttpContext.Current.GetNonce());
                                WriteLiteralTo(writer, " type=\"text/javascript\" data-user=\"");
                                // The user's internal id is converted to its global id form before
                                // it goes into data-user. WriteTo encodes that value inside the
                                // attribute.
                                WriteTo(writer, appContext.GlobalIdentifierLookup.ToGlobalId<Dorlavex.Identity.UserId>(master.User.ID));
                                WriteLiteralTo(writer, "\" data-element-id=\"dapNotifications\" src=\"https://campaigns.example/js/plugin.js\"></script>\r\n");
                            }

                            WriteLiteralTo(writer, "        <div class=\"break-left toolbar-item pull-right hidden-xs\" id=\"buildStatusIndicatorContainer\"></div>\r\n");
                        }
                    }
                }
                // The alternative feedback container is written only for the administration area
                // combined with a URL containing "SeasonalCalendars". Every other page, signed in
                // or not, gets the standard one.
                if (area == Area.Administration && showCalendars)
                {
                    WriteLiteralTo(writer, "        <div class=\"break-left toolbar-item pull-right\" id=\"oldPageGiveFeedbackContainer\"></div>\r\n");
                }
                else
                {
                    WriteLiteralTo(writer, "        <div class=\"break-left toolbar-item pull-right\" id=\"giveFeedbackContainer\"></div>\r\n");
                }
                // The homepage toggle container needs Cloudy.Is to be true, a signed-in user, and
                // a page that is not an error page.
                if (Cloudy.Is && isUserSignedIn && !isError)
                {
                    WriteLiteralTo(writer, "        <div class=\"break-left toolbar-item pull-right\" id=\"toggleHomepageContainer\"></div>\r\n");
                }
            });
        }

        /// <summary>
        /// Renders one parameter as form markup chosen by its Type string. Two hidden placeholder
        /// values give hidden inputs, "Section" gives a fieldset heading, and the switch below
        /// handles the input kinds. "Property" parameters, and "Hidden" ones with any other value,
        /// produce no output at all.
        /// </summary>
        public static HelperResult Parameter(Parameter parameter, DorlavexMaster master, AppContext appContext, List<string> properties, bool hideParameters = false)
        {
            return new HelperResult(writer =>
            {
                // The user's current date and time is read on every call. It is used only as the
                // default for required "Date Time" parameters.
                var parameterFileNow = master.User.GetUserDate();
                if (parameter.Type == "Hidden" && parameter.Value == "@DatabaseID")
                {
                    WriteLiteralTo(writer, "        <input type=\"hidden\"");
                    WriteAttributeValue(writer, "name", parameter.Name);
                    // The input is written with a data-id but no value. data-number marks this one
                    // as numeric, which the @QueryJSON input below does not.
                    WriteLiteralTo(writer, " data-id=\"@DatabaseID\" data-number />\r\n");
                }
                if (parameter.Type == "Hidden" && parameter.Value == "@QueryJSON")
                {
                    WriteLiteralTo(writer, "        <input type=\"hidden\"");
                    WriteAttributeValue(writer, "name", parameter.Name);
                    WriteLiteralTo(writer, " data-id=\"@QueryJSON\" />\r\n");
                }
                // Every type other than "Property" and "Hidden", including unknown ones, gets a
                // label and a controls wrapper. An unrecognised type matches no case below and
                // leaves the controls div empty.
                if (parameter.Type != "Property" && parameter.Type != "Hidden")
                {
                    if (parameter.Type == "Section")
                    {
                        WriteLiteralTo(writer, "            <fieldset>\r\n                <legend>");
                        WriteTo(writer, parameter.Name);
                        WriteLiteralTo(writer, "</legend>\r\n            </fieldset>\r\n");
                    }
                    else
                    {
                        var required = "";
                        // required becomes the bare HTML boolean attribute written after each
                        // input, or "" when the parameter is optional.
                        if (parameter.IsRequired) { required = "required"; }
                        // The label shows Title when it is set and falls back to Name when Title
                        // is null or empty. The for attribute always uses Name.
                        string localisedParameterName = String.IsNullOrEmpty(parameter.Title) ? parameter.Name : parameter.Title;
                        var formClass = "form";
                        // hideParameters adds a class to the wrapper rather than skipping it, so
                        // the inputs stay in the page and are still submitted.
                        if (hideParameters)
                            formClass += " display-none";

                        WriteLiteralTo(writer, "        <div");
                        WriteAttributeValue(writer, "class", formClass);
                        WriteLiteralTo(writer, ">\r\n            <label class=\"control-label\"");
                        WriteAttributeValue(writer, "for", parameter.Name);
                        WriteLiteralTo(writer, ">");
                        WriteTo(writer, localisedParameterName);
                        WriteLiteralTo(writer, " ");
                        // A required parameter's label ends with an asterisk, so "Region" renders
                        // as "Region  * ".
                        WriteTo(writer, parameter.IsRequired ? " * " : "");
                        WriteLiteralTo(writer, "</label>\r\n            <div class=\"controls\">\r\n");
                        switch (parameter.Type)
                        {
                            case "Text Area":
                                WriteLiteralTo(writer, "                        <div class=\"form-group\">\r\n                            <textarea class=\"form-control\" rows=\"4\"");
                                WriteAttributeValue(writer, "name", parameter.Name);
                                // The value is written both as a value attribute and as the
                                // element's text content. The text content is what a browser shows
                                // in the textarea.
                                WriteAttributeValue(writer, "value", parameter.Value);
                                WriteLiteralTo(writer, " ");
                                WriteTo(writer, required);
                                WriteLiteralTo(writer, ">");
                                WriteTo(writer, parameter.Value);
                                WriteLiteralTo(writer, "</textarea>\r\n                        </div>\r\n");
                                break;
                            case "Date":
                                WriteLiteralTo(writer, "                        <div class=\"form-group\">\r\n                            <input type=\"text\" class=\"form-control date-input\"");
                                WriteAttributeValue(writer, "name", parameter.Name);
                                // The client format string yyyy-mm-dd is written literally. The
                                // stored value is put into the value attribute unchanged, without
                                // any reformatting.
                                WriteLiteralTo(writer, " data-date-format=\"yyyy-mm-dd\"");
                                WriteAttributeValue(writer, "value", parameter.Value);
                                WriteLiteralTo(writer, " ");
                                WriteTo(writer, required);
                                WriteLiteralTo(writer, " />\r\n                        </div>\r\n");
                                break;
                            case "Date Time":
                                // An optional Date Time shows the stored value split into two
                                // inputs, named with the _Date and _Time suffixes. A required one
                                // ignores the stored value and is prefilled with the user's
                                // current date and time instead.
                                if (!parameter.IsRequired)
                                {
                                    DateTime storedValue;
                                    // Parses with the invariant culture so the stored text is read
                                    // the same whatever the server culture. On failure
                                    // hasStoredValue is false and storedValue is unused.
                                    var hasStoredValue = DateTime.TryParse(parameter.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out storedValue);
                                    WriteLiteralTo(writer, "                            <div class=\"form-group\">\r\n                                <input type=\"text\" class=\"form-control date-input half\"");
                                    WriteAttributeValue(writer, "name", parameter.Name + "_Date");
                                    WriteAttributeValue(writer, "placeholder", LanguageResources.Language.Date);
                                    WriteLiteralTo(writer, " data-date-format=\"yyyy-mm-dd\"");
                                    // A parsed value yields its date part as yyyy-MM-dd. An
                                    // unparseable value, including null or "", is copied raw into
                                    // both the date and the time inputs.
                                    WriteAttributeValue(writer, "value", hasStoredValue ? storedValue.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : parameter.Value);
                                    WriteLiteralTo(writer, " ");
                                    WriteTo(writer, required);
                                    WriteLiteralTo(writer, " />\r\n                            </div>\r\n");
                                    WriteLiteralTo(writer, "                            <div class=\"form-group\">\r\n                                <input type=\"time\" class=\"form-control half\"");
                                    WriteAttributeValue(writer, "name", parameter.Name + "_Time");
                                    WriteLiteralTo(writer, " placeholder=\"hh:mm\"");
                                    // HH:mm:ss gives a 24-hour time with seconds, so a stored time
                                    // of 2:05 pm becomes "14:05:00".
                                    WriteAttributeValue(writer, "value", hasStoredValue ? storedValue.ToString("HH:mm:ss", CultureInfo.InvariantCulture) : parameter.Value);
                                    WriteLiteralTo(writer, " ");
                                    WriteTo(writer, required);
                                    WriteLiteralTo(writer, ">\r\n                            </div>\r\n");
                                }
                                else
                                {
                                    WriteLiteralTo(writer, "                            <div class=\"form-group\">\r\n                                <input type=\"text\" class=\"form-control date-input half\"");
                                    WriteAttributeValue(writer, "name", parameter.Name + "_Date");
                                    WriteLiteralTo(writer, " data-date-format=\"yyyy-mm-dd\"");
                                    // The required branch always prefills from parameterFileNow,
                                    // so a saved value for a required Date Time never appears in
                                    // the form.
                                    WriteAttributeValue(writer, "value", parameterFileNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                                    WriteLiteralTo(writer, " ");
                                    WriteTo(writer, required);
                                    WriteLiteralTo(writer, " />\r\n                            </div>\r\n");
                                    WriteLiteralTo(writer, "                            <div class=\"form-group\">\r\n                                <input type=\"time\" class=\"form-control half\"");
                                    WriteAttributeValue(writer, "name", parameter.Name + "_Time");
                                    WriteLiteralTo(writer, " placeholder=\"hh:mm\"");
                                    WriteAttributeValue(writer, "value", parameterFileNow.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
                                    WriteLiteralTo(writer, " ");
                                    WriteTo(writer, required);
                                    WriteLiteralTo(writer, ">\r\n                            </div>\r\n");
                                }
                                break;
                            case "Lookup":
                                WriteLiteralTo(writer, "                        <div class=\"form-group\">\r\n                            <select class=\"form-control\"");
                                WriteAttributeValue(writer, "name", parameter.Name);
                                WriteLiteralTo(writer, ">\r\n");
                                // Optional select parameters begin with an empty option, so the
                                // user can submit no value. Required ones start on the first real
                                // option.
                                if (!parameter.IsRequired)
                                {
                                    WriteLiteralTo(writer, "                                    <option value=\"\"></option>\r\n");
                                }
                                // Each line of Lookup becomes one option, with the same text used
                                // as value and label. A trailing newline produces a final empty
                                // option. No option is marked selected, so parameter.Value is not
                                // preselected here.
                                foreach (var value in parameter.Lookup.Split('\n'))
                                {
                                    WriteLiteralTo(writer, "                                    <option");
                                    WriteAttributeValue(writer, "value", value);
                                    WriteLiteralTo(writer, ">");
                                    WriteTo(writer, value);
                                    WriteLiteralTo(writer, "</option>\r\n");
                                }
                                WriteLiteralTo(writer, "                            </select>\r\n                        </div>\r\n");
                                break;
                            case "Property Lookup":
                                WriteLiteralTo(writer, "                        <div class=\"form-group\">\r\n                            <select class=\"form-control\"");
                                WriteAttributeValue(writer, "name", parameter.Name);
                                WriteLiteralTo(writer, " data-id=\"propertyLookup\">\r\n");
                                if (!parameter.IsRequired)
                                {
                                    WriteLiteralTo(writer, "                                    <option value=\"\"></option>\r\n");
                                }
                                // The options come from the properties argument rather than from
                                // the parameter. The one exactly equal to parameter.Value gets the
                                // selected attribute.
                                foreach (var property in properties)
                                {
                                    WriteLiteralTo(writer, "                                    <option");
                                    WriteAttributeValue(writer, "value", property);
                                    WriteLiteralTo(writer, " ");
                                    WriteTo(writer, property == parameter.Value ? "selected" : "");
                                    WriteLiteralTo(writer, ">");
                                    WriteTo(writer, property);
                                    WriteLiteralTo(writer, "</option>\r\n");
                                }
                                WriteLiteralTo(writer, "                            </select>\r\n                        </div>\r\n");
                                break;
                            case "SQL Lookup":
                                // Runs the parameter's Lookup text as a query after the master
                                // substitutes its placeholders, and reads the result into a
                                // DataTable.
                                var dt = DorlavexMaster.SqlConnection().DataTable(appContext.Master.SubstitutePlaceholderString(parameter.Lookup));
                                WriteLiteralTo(writer, "                        <div class=\"form-group\">\r\n                            <select class=\"form-control\"");
                                WriteAttributeValue(writer, "name", parameter.Name);
                                WriteLiteralTo(writer, ">\r\n");
                                if (!parameter.IsRequired)
                                {
                                    WriteLiteralTo(writer, "                                    <option value=\"\"></option>\r\n");
                                }
                                // Column 0 is the option value and column 1 its label, so the
                                // query must return at least two columns. Rows where both are
                                // empty are skipped. A row with only a value is labelled by its
                                // value, so ("A", "") shows "A", while ("", "All") keeps an empty
                                // value labelled "All".
                                foreach (var row in dt.AsEnumerable().Where(r => r[0].ToString().Length > 0 || r[1].ToString().Length > 0))
                                {
                                    var value = row[0].ToString();
                                    var display = row[1].ToString();
                                    display = display.Length == 0 ? value : display;
                                    WriteLiteralTo(writer, "                                    <option");
                                    WriteAttributeValue(writer, "value", value);
                                    WriteLiteralTo(writer, ">");
                                    WriteTo(writer, display);
                                    WriteLiteralTo(writer, "</option>\r\n");
                                }
                                WriteLiteralTo(writer, "                            </select>\r\n                        </div>\r\n");
                                break;
                            case "Type Ahead":
                                WriteLiteralTo(writer, "                        <input class=\"form-control\" type=\"text\" data-provide=\"typeahead\" data-source=\"");
                                // The Lookup text goes into data-source encoded but otherwise
                                // unchanged. Unlike most other input types, this input has no
                                // form-group wrapper.
                                WriteTo(writer, parameter.Lookup);
                                WriteLiteralTo(writer, "\"");
                                WriteAttributeValue(writer, "name", parameter.Name);
                                WriteAttributeValue(writer, "value", parameter.Value);
                                WriteLiteralTo(writer, " ");
                                WriteTo(writer, required);
                                WriteLiteralTo(writer, " />\r\n");
                                break;
                            case "SQL Type Ahead":
                                var dt2 = DorlavexMaster.SqlConnection().DataTable(appContext.Master.SubstitutePlaceholderString(parameter.Lookup));
                                var lookup = "";
                                // Builds the type-ahead source from the first column only, adding
                                // a newline after every row. Rows "A" and "B" give "A\nB\n". An
                                // empty result gives "".
                                for (var i = 0; i < dt2.Rows.Count; i++)
                                {
                                    lookup += dt2.Rows[i][0].ToString() + "\n";
                                }
                                WriteLiteralTo(writer, "                        <input class=\"form-control\" type=\"text\" data-provide=\"typeahead\" data-source=\"");
                                WriteTo(writer, lookup);
                                WriteLiteralTo(writer, "\"");
                                WriteAttributeValue(writer, "name", parameter.Name);
                                WriteAttributeValue(writer, "value", parameter.Value);
                                WriteLiteralTo(writer, " ");
                                WriteTo(writer, required);
                                WriteLiteralTo(writer, " />\r\n");
                                break;
                            case "Text":
                                WriteLiteralTo(writer, "                        <div class=\"form-group\">\r\n                            <input class=\"form-control\" type=\"text\"");
                                WriteAttributeValue(writer, "name", parameter.Name);
                                WriteAttributeValue(writer, "value", parameter.Value);
                                WriteLiteralTo(writer, " ");
                                WriteTo(writer, required);
                                WriteLiteralTo(writer, " />\r\n                        </div>\r\n");
                                break;
                            case "File":
                                // File inputs get no value attribute, so a stored value is never
                                // shown.
                                WriteLiteralTo(writer, "                        <input class=\"form-control\" type=\"file\"");
                                WriteAttributeValue(writer, "name", parameter.Name);
                                WriteLiteralTo(writer, " ");
                                WriteTo(writer, required);
                                WriteLiteralTo(writer, " />\r\n");
                                break;
                        }
                        WriteLiteralTo(writer, "            </div>\r\n        </div>\r\n");
                    }
                }
            });
        }

        /// <summary>
        /// Writes nothing unless the master reports a password policy. Each rule after that is
        /// listed only if its minimum is above zero, or if the user-name rule is on. A policy with
        /// every minimum at zero and no user-name rule therefore renders a heading over an empty
        /// list.
        /// </summary>
        public static HelperResult PasswordPolicy(DorlavexMaster master)
        {
            return new HelperResult(writer =>
            {
                if (master.HasPasswordPolicy)
                {
                    WriteLiteralTo(writer, "        <label>\r\n            ");
                    WriteTo(writer, LanguageResources.Language.PasswordPolicy);
                    WriteLiteralTo(writer, "\r\n        </label>\r\n        <ul>\r\n");
                    if (master.PasswordMinimumLength > 0)
                    {
                        // Each localised string ends in an underscore and takes the limit as
                        // placeholder {0}, so a minimum length of 8 fills that placeholder with 8.
                        WritePolicyItem(writer, string.Format(LanguageResources.Language.MinimumLength_, master.PasswordMinimumLength));
                    }
                    if (master.PasswordMinimumNumberOfUpperCaseLetters > 0)
                    {
                        WritePolicyItem(writer, string.Format(LanguageResources.Language.MinimumNumberOfUpperCaseLetters_, master.PasswordMinimumNumberOfUpperCaseLetters));
                    }
                    if (master.PasswordMinimumNumberOfNumbers > 0)
                    {
                        WritePolicyItem(writer, string.Format(LanguageResources.Language.MinimumNumberOfNumbers_, master.PasswordMinimumNumberOfNumbers));
                    }
                    if (master.PasswordMinimumNumberOfSpecialCharacters > 0)
                    {
                        WritePolicyItem(writer, string.Format(LanguageResources.Language.MinimumNumberOfSpecialCharacters_, master.PasswordMinimumNumberOfSpecialCharacters));
                    }
                    if (master.PasswordCannotBeUserName)
                    {
                        // string.Format is called here with no arguments, so the localised text is
                        // used as a format string without any values to insert.
                        WritePolicyItem(writer, string.Format(LanguageResources.Language.PasswordCannotBeUserName));
                    }
                    WriteLiteralTo(writer, "        </ul>\r\n");
                }
            });
        }

        /// <summary>
        /// Writes two inert text/template script blocks, tmpTable and tmpPrintTable, that
        /// browser-side code can read as markup. A browser does not execute script elements of this
        /// type.
        /// </summary>
        public static HelperResult QueryTemplates()
        {
            return new HelperResult(writer =>
            {
                WriteScriptStart(writer, "tmpTable", "text/template");
                // The table shell is split into four quadrant divs plus a message area. The
                // top-right and bottom-left quadrants and the bottom-right one have their own
                // scroll wrappers, and the bottom tables start with no body.
                WriteLiteralTo(writer, @"
        <div data-id=""tableBorder"" class=""table-ui-border table-ui"">
            <div data-id=""topLeft"" class=""table-ui-top-left"">
                <table><tbody></tbody></table>
            </div>
            <div data-id=""topRight"" class=""table-ui-top-right"">
                <div data-id=""topRightScroll"" class=""table-ui-top-right-scroll"">
                    <table><tbody></tbody></table>
                </div>
            </div>
            <div data-id=""bottomLeft"" class=""table-ui-bottom-left"">
                <div data-id=""bottomLeftScroll"" class=""table-ui-bottom-left-scroll"">
                    <table></table>
                </div>
            </div>
            <div data-id=""bottomRight"" class=""table-ui-bottom-right"">
                <div data-id=""bottomRightScroll"" class=""table-ui-bottom-right-scroll"">
                    <table></table>
                </div>
            </div>
            <div data-id=""message"" class=""table-ui-message""></div>
        </div>
        <div data-id=""footer"" class=""table-ui-footer row"">
            <div data-id=""footerLeft"" class=""table-ui-footer-left col-sm-4 col-xs-6"">
                <a title=""");
                // Button titles are localised on the server and encoded by WriteTo, so a quote in
                // a translation cannot break out of the title attribute.
                WriteTo(writer, LanguageResources.Language.FreezeProperties);
                WriteLiteralTo(writer, @""" data-help=""Query_Option_FreezePropertyColumns"" data-id=""aFreeze""><i class=""ico-freeze""></i></a>
                <a title=""");
                WriteTo(writer, LanguageResources.Language.ShowAll);
                WriteLiteralTo(writer, @""" data-help=""Query_Option_ShowAll"" data-id=""aShowAll""><i class=""ico-paginate""></i></a>
                <a title=""");
                WriteTo(writer, LanguageResources.Language.FirstPage);
                WriteLiteralTo(writer, @""" data-id=""aFirst""><i class=""ico-first""></i></a>
                <a title=""");
                WriteTo(writer, LanguageResources.Language.PreviousPage);
                WriteLiteralTo(writer, @""" data-id=""aPrevious""><i class=""ico-previous""></i></a>
                <a title=""");
                WriteTo(writer, LanguageResources.Language.NextPage);
                WriteLiteralTo(writer, @""" data-id=""aNext""><i class=""ico-next""></i></a>
                <a title=""");
                WriteTo(writer, LanguageResources.Language.LastPage);
                // Each template literal ends with its own closing script tag, which pairs with the
                // opening written by WriteScriptStart. Splitting these literals must keep that
                // pairing intact.
                WriteLiteralTo(writer, @""" data-id=""aLast""><i class=""ico-last""></i></a>
                <span data-id=""spnPage""></span>
            </div>
            <div data-id=""footerCenter"" class=""table-ui-footer-center col-md-4 col-sm-5 visible-sm visible-md visible-lg""></div>
            <div data-id=""footerRight"" class=""table-ui-footer-right col-md-4 col-sm-3 col-xs-6""></div>
        </div>
    </script>
");
                WriteScriptStart(writer, "tmpPrintTable", "text/template");
                WriteLiteralTo(writer, @"
        <div class=""printtable"">
            <table><thead></thead><tbody></tbody></table>
        </div>
    </script>
");
            });
        }

        /// <summary>
        /// Writes the Handlebars templates for dashboard lines, widgets and widget complications.
        /// Server-side values such as localised titles are fixed at render time, while {{...}}
        /// placeholders are left for the client to fill. In Handlebars, double braces insert
        /// escaped text and triple braces insert raw markup.
        /// </summary>
        public static HelperResult DashboardTemplates(Profile profile, bool isSMTPAvailable)
        {
            return new HelperResult(writer =>
            {
                WriteScriptStart(writer, "liDashboardLine", "text/x-handlebars-template");
                // A line gets a data-nested attribute when isNested is true, and its clone,
                // delete, edit and move icons are emitted only when isEditable is true.
                WriteLiteralTo(writer, @"
        <li class=""dashboard-line"" data-line-id=""{{id}}""
            {{#if isNested}}
            data-nested
            {{/if}}>
            <div class=""line-header"">
                <div class=""name-and-description"">
                    <h3 data-id=""lblName"">{{name}}</h3>
                    <h4 data-id=""lblDescription"">{{description}}</h4>
                </div>
                {{#if isEditable}}
                <i class=""ico-clone"" title=""");
                WriteTo(writer, LanguageResources.Language.Clone);
                WriteLiteralTo(writer, @""" data-help=""Dashboard_Line_Clone"" data-help-position=""""></i>
                <i class=""ico-delete"" title=""");
                WriteTo(writer, LanguageResources.Language.Delete);
                WriteLiteralTo(writer, @""" data-help=""Dashboard_Line_DeleteButton"" data-help-position=""""></i>
                <i class=""ico-edit"" title=""");
                WriteTo(writer, LanguageResources.Language.Edit);
                WriteLiteralTo(writer, @""" data-help=""Dashboard_Line_EditButton"" data-help-position=""""></i>
                <i class=""ico-move"" title=""");
                WriteTo(writer, LanguageResources.Language.Move);
                WriteLiteralTo(writer, @""" data-help=""Dashboard_Line_MoveButton"" data-help-position=""""></i>
                {{/if}}
            </div>
            <ul class=""line-widgets""></ul>
        </li>
    </script>
");
                WriteScriptStart(writer, "liDashboardWidget", "text/x-handlebars-template");
                WriteLiteralTo(writer, @"
        <li class=""dashboard-widget {{#if IsMinimisedOnOpen}} minimised {{/if}}"" data-widget-id=""{{ID}}"">
            <div class=""widget-controls {{#if DashboardIsEditable}}{{#unless DisableMove}}movable{{/unless}}{{/if}}"">
                <div class=""pull-left"">
                    <i class=""ico-edit {{{hiddenIfNot IsEditable}}}"" title=""");
                WriteTo(writer, LanguageResources.Language.Edit);
                WriteLiteralTo(writer, @""" data-help=""Dashboard_Widget_Edit""></i>
                    <i class=""ico-clone {{{hiddenIfNot IsCloneable}}}"" title=""");
                WriteTo(writer, LanguageResources.Language.Clone);
                WriteLiteralTo(writer, @""" data-help=""Dashboard_Widget_Clone""></i>
                    <i class=""ico-delete {{{hiddenIfNot DashboardIsEditable}}}"" title=""");
                WriteTo(writer, LanguageResources.Language.Delete);
                WriteLiteralTo(writer, @""" data-help=""Dashboard_Widget_Delete""></i>
                </div>
                <div class=""pull-right"">
                    <i class=""ico-maximise"" title=""");
                WriteTo(writer, LanguageResources.Language.Maximise);
                WriteLiteralTo(writer, @""" data-help=""Dashboard_Widget_Maximise""></i>
                    <i class=""ico-minimise"" title=""");
                WriteTo(writer, LanguageResources.Language.Minimise);
                WriteLiteralTo(writer, @""" data-help=""Dashboard_Widget_Minimise""></i>
                    <i class=""ico-camera {{{hiddenIf IsFileExportable}}}"" title=""");
                WriteTo(writer, LanguageResources.Language.Export);
                WriteLiteralTo(writer, @""" data-help=""Dashboard_Widget_Export""></i>
                    <i class=""{{{hiddenIfNot IsFileExportable}}} export-dropdown"" title=""");
                WriteTo(writer, LanguageResources.Language.Export);
                WriteLiteralTo(writer, "\" data-help=\"Dashboard_Widget_Export\">\r\n");
                // The export menu container is written only for a non-null profile with Export_Any
                // set. A null profile, as on pages without one, leaves the dropdown icon empty.
                if (profile != null && profile.Export_Any)
                {
                    WriteLiteralTo(writer, "                            <div id=\"exportContainer\" class=\"pull-right export-menu\"></div>\r\n");
                }
                WriteLiteralTo(writer, @"                    </i>
                    <i class=""ico-open {{{hiddenIfNot IsAnalysable}}}"" title=""");
                WriteTo(writer, LanguageResources.Language.Analyse);
                WriteLiteralTo(writer, @""" data-help=""Dashboard_Widget_Analyse""></i>
                    <i class=""ico-info {{{hiddenIfNot HasInformation}}}"" title=""");
                WriteTo(writer, LanguageResources.Language.Query);
                WriteLiteralTo(writer, @""" data-help=""Dashboard_Widget_Query""></i>
                </div>
            </div>
            <div class=""widget-header clearfix"">
                <div class=""widget-name-line"">
                    <div class=""widget-complication"" data-id=""divPeriodComplication""></div>
                    <div class=""hide"" data-id=""divNameComplication""></div>
                    <h4 data-id=""lblName"">{{Name}}</h4>
                </div>
                <div>
                    <div class=""hide"" data-id=""divDescriptionComplication"">
                        <div class=""hide"" data-id=""divQryRowLimitComplication""></div>
                        <div class=""hide"" data-id=""divDisplayRowLimitComplication""></div>
                    </div>
                    <h5 data-id=""lblDescription"">{{Description}}</h5>
                </div>
            </div>
            <div class=""widget-content"">
            </div>
        </li>
    </script>
");
                WriteScriptStart(writer, "divWidgetContentHeader", "text/x-handlebars-template");
                // The conditional formatting container's id ends with the widget's ID, so each
                // widget that has conditional formatting gets a distinct element id.
                WriteLiteralTo(writer, @"
        <div class=""widget-content-header-container"">
            {{#if hasConditionalFormatting}}
            <div class=""cf-rules-widget"" id=""js2-conditional-formatting-rules-widget-{{ID}}""></div>
            {{/if}}
            <div class=""form-inline local-query-control""></div>
        </div>
    </script>
");
                WriteScriptStart(writer, "divQuerySearchBox", "text/x-handlebars-template");
                WriteLiteralTo(writer, @"
        <input type=""text"" data-id=""txtSearch"" class=""form-control"" />
        <button data-id=""btnClear"" type=""button"" class=""btn btn-ico""><i class=""ico-cross""></i></button>
        <button data-id=""btnSearch"" type=""button"" class=""btn btn-ico""><i class=""ico-search""></i></button>
    </script>
");
                WriteScriptStart(writer, "divWidgetQueryViewContainer", "text/x-handlebars-template");
                WriteLiteralTo(writer, @"
        <div class=""widget-query-view"">
        </div>
    </script>
");
                WriteScriptStart(writer, "divQueryWidgetPeriodComplication", "text/x-handlebars-template");
                WriteLiteralTo(writer, @"
        <h5 data-container=""body"" data-content="""" data-id=""lblPeriodText"" data-placement=""bottom"" data-toggle=""popover"">{{PeriodTitle}}</h5>
    </script>
");
                WriteScriptStart(writer, "divQueryWidgetQueryRowLimitComplication", "text/x-handlebars-template");
                // The arrow icon's class is built from arrowType, so the value supplied must match
                // an existing ico-arrow-* icon name.
                WriteLiteralTo(writer, @"
        <h5 data-container=""body"" data-content="""" data-id=""lblQryRowLimitText"" data-placement=""right"" data-toggle=""popover"">
            <i class=""ico-arrow-{{arrowType}}""></i> {{rowLimit}}
        </h5>
    </script>
");
                WriteScriptStart(writer, "divQueryWidgetDisplayRowLimitComplication", "text/x-handlebars-template");
                WriteLiteralTo(writer, @"
        <h5 data-container=""body"" data-content="""" data-id=""lblDispRowLimitText"" data-placement=""right"" data-toggle=""popover"">
            <i class=""ico-info""></i> {{dispLimit}}
        </h5>
    </script>
");
                WriteScriptStart(writer, "divQueryWidgetPeriodComplicationPopoverContent", "text/x-handlebars-template");
                WriteLiteralTo(writer, @"
        <div class=""period-complication-popover-content"">
            <p>{{CurrentPeriod}}</p>
            <p>({{PreviousPeriod}})</p>
        </div>
    </script>
");
                WriteScriptStart(writer, "divQueryWidgetQueryRowLimitComplicationPopoverContent", "text/x-handlebars-template");
                WriteLiteralTo(writer, @"
        <div class=""query-row-limit-complication-popover-content"">
            <p>{{rowLimitType}} {{rowLimit}}</p>
        </div>
    </script>
");
                WriteScriptStart(writer, "divQueryWidgetDisplayRowLimitComplicationPopoverContent", "text/x-handlebars-template");
                WriteLiteralTo(writer, @"
        <div class=""display-row-limit-complication-popover-content"">
            <p>{{dispRowLimitText}}</p>
        </div>
    </script>
");
            });
        }

        /// <summary>
        /// Writes one Handlebars template holding an empty container for a sync item data table and
        /// an additional-message area.
        /// </summary>
        public static HelperResult SyncItemTemplates()
        {
            return new HelperResult(writer =>
            {
                WriteScriptStart(writer, "divSyncItemDataTable", "text/x-handlebars-template");
                WriteLiteralTo(writer, @"
        <div class=""syncItemDataTable-wrapper"">
            <div data-id=""syncItemDataTable"">
            </div>
        </div>
        <div data-id=""additionalMessage""></div>
    </script>
");
            });
        }

        /// <summary>
        /// Writes two Handlebars select templates, one for sync sources and one for sync items.
        /// Each select is required and starts with an empty-valued option, so the browser's form
        /// validation rejects a submit until a real option is chosen.
        /// </summary>
        public static HelperResult PeriodTypeTemplates()
        {
            return new HelperResult(writer =>
            {
                WriteScriptStart(writer, "divSyncSourcesDropDown", "text/x-handlebars-template");
                WriteLiteralTo(writer, @"
        <div class=""form-group"" data-id=""divSyncSources"">
            <label class=""control-label"">");
                WriteTo(writer, LanguageResources.Language.SyncSource);
                WriteLiteralTo(writer, @"</label>
            <select class=""form-control"" name=""SyncSourceName"" required>
                <option value=""""></option>
                {{#each syncSources}}
                <option value=""{{this.sourceName}}"">{{this.sourceTitle}}</option>
                {{/each}}
            </select>
        </div>
    </script>
");
                WriteScriptStart(writer, "divSyncItemsDropDown", "text/x-handlebars-template");
                WriteLiteralTo(writer, @"
        <div class=""form-group"" data-id=""divSyncItems"">
            <label class=""control-label"">");
                WriteTo(writer, LanguageResources.Language.SyncItem);
                WriteLiteralTo(writer, @"</label>
            <select class=""form-control"" name=""SyncItemName"" required>
                <option value=""""></option>
                {{#each syncItems}}
                <option value=""{{this.name}}"">{{this.name}}</option>
                {{/each}}
            </select>
        </div>
    </script>
");
            });
        }

        /// <summary>
        /// Writes two Handlebars templates for validation reports: one for a whole collection and
        /// one for a single model.
        /// </summary>
        public static HelperResult ValidationDialogTemplates()
        {
            return new HelperResult(writer =>
            {
                WriteScriptStart(writer, "divCollectionValidationReportBody", "text/x-handlebars-template");
                // The optional summary is followed by a single list. Collection-level messages
                // come first, then one nested list for each model's messagesKey.
                WriteLiteralTo(writer, @"
        <div>
            {{#if summaryMessage}}
            <p>{{summaryMessage}}</p>
            {{/if}}
            <ul>
                {{#each collectionMessages}}
                <li>
                    {{this}}
                </li>
                {{/each}}
                {{#each modelsMessages}}
                <li>
                    {{this.messagesKey}}
                    <ul>
                        {{#each this.messages}}
                        <li>
                            {{this}}
                        </li>
                        {{/each}}
                    </ul>
                </li>
                {{/each}}
            </ul>
        </div>
    </script>
");
                WriteScriptStart(writer, "divModelValidationReportBody", "text/x-handlebars-template");
                WriteLiteralTo(writer, @"
        <div>
            <ul>
                {{#each messages}}
                <li>
                    {{this}}
                </li>
                {{/each}}
            </ul>
        </div>
    </script>
");
            });
        }

        /// <summary>
        /// The shell the dashboard's client dialogs are drawn in: script fills the title, body and buttons.
        /// </summary>
        public static HelperResult DialogTemplates()
        {
            // Only the Cancel caption is localised on the server. The title and save caption are
            // escaped Handlebars values, while body uses triple braces, so it is inserted as raw
            // markup.
            return new HelperResult(writer =>
            {
                WriteScriptStart(writer, "divDialog", "text/x-handlebars-template");
                WriteLiteralTo(writer, @"
        <div class=""modal dorlavex-dialog"" data-id=""{{id}}"">
            <div class=""modal-dialog"">
                <div class=""modal-content"">
                    <div class=""modal-header""><h4 class=""modal-title"">{{title}}</h4></div>
                    <div class=""modal-body"">{{{body}}}</div>
                    <div class=""modal-footer"">
                        <button class=""btn btn-default"" data-id=""btnCancel"">");
                WriteTo(writer, LanguageResources.Language.Cancel);
                WriteLiteralTo(writer, @"</button>
                        <button class=""btn btn-primary"" data-id=""btnSave"">{{saveText}}</button>
                    </div>
                </div>
            </div>
        </div>
    </script>
");
            });
        }

        /// <summary>
        /// A token's name and the organisation it is for, one option an organisation.
        /// </summary>
        public static HelperResult AddTokenDialog(IEnumerable<string> organisations)
        {
            // Dialog.WriteStart and Dialog.WriteEnd bracket the form and receive the dialog id,
            // title and save caption.
            return new HelperResult(writer =>
            {
                Dialog.WriteStart(writer, "dgAddToken", LanguageResources.Language.Add, null);
                WriteLiteralTo(writer, "                <form>\r\n                    <div class=\"form-group\">\r\n                        <label class=\"control-label\" for=\"name\">");
                WriteTo(writer, LanguageResources.Language.Name);
                // The name input carries a required class rather than the HTML required attribute.
                WriteLiteralTo(writer, "</label>\r\n                        <input class=\"form-control required\" type=\"text\" name=\"name\" />\r\n                    </div>\r\n                    <div class=\"form-group\">\r\n                        <select class=\"form-control\" name=\"organisation\">\r\n");
                // One option is written for each organisation, using the same encoded text as
                // value and label. There is no empty option, so the first organisation is
                // preselected. An empty sequence leaves the select with no options.
                foreach (var organisation in organisations)
                {
                    WriteLiteralTo(writer, "                            <option");
                    WriteAttributeValue(writer, "value", organisation);
                    WriteLiteralTo(writer, ">");
                    WriteTo(writer, organisation);
                    WriteLiteralTo(writer, "</option>\r\n");
                }
                WriteLiteralTo(writer, "                        </select>\r\n                    </div>\r\n                </form>\r\n");
                Dialog.WriteEnd(writer, LanguageResources.Language.Save);
            });
        }

        /// <summary>
        /// The users and groups a dashboard is shared with: Dashboard/Save's Users (global ids) and Groups.
        /// </summary>
        public static HelperResult AssignUsersDialog()
        {
            // Both selects are written empty and allow multiple choices, so their options have to
            // be added elsewhere before the dialog is usable.
            return new HelperResult(writer =>
            {
                Dialog.WriteStart(writer, "dgAssignUsers", LanguageResources.Language.Users, null);
                WriteLiteralTo(writer, "                <form>\r\n                    <div class=\"form-group\">\r\n                        <label class=\"control-label\" for=\"Users\">");
                WriteTo(writer, LanguageResources.Language.Users);
                WriteLiteralTo(writer, "</label>\r\n                        <select class=\"form-control\" name=\"Users\" multiple></select>\r\n                    </div>\r\n                    <div class=\"form-group\">\r\n                        <label class=\"control-label\" for=\"Groups\">");
                WriteTo(writer, LanguageResources.Language.Groups);
                // Only the Groups select is marked data-number, unlike the Users select.
                WriteLiteralTo(writer, "</label>\r\n                        <select class=\"form-control\" name=\"Groups\" multiple data-number></select>\r\n                    </div>\r\n                </form>\r\n");
                Dialog.WriteEnd(writer, LanguageResources.Language.Save);
            });
        }

        /// <summary>
        /// Writes ' name="value"' with a leading space, and omits the attribute entirely when value
        /// is null. An empty string still gives name="". The name is written literally, so callers
        /// must pass a fixed, valid attribute name, while the value is HTML-encoded by WriteTo.
        /// </summary>
        private static void WriteAttributeValue(TextWriter writer, string name, object value)
        {
            if (value == null)
                return;
            WriteLiteralTo(writer, " " + name + "=\"");
            WriteTo(writer, value);
            WriteLiteralTo(writer, "\"");
        }

        /// <summary>
        /// Opens a script element with the request's nonce and the given id and type, and leaves
        /// the element open. Every caller's literal therefore has to end with the closing script
        /// tag. The id and type are written unencoded, so they must be fixed strings.
        /// </summary>
        private static void WriteScriptStart(TextWriter writer, string id, string type)
        {
            WriteLiteralTo(writer, "    <script");
            // Reads HttpContext.Current, so this only works while a request is being rendered.
            WriteAttributeValue(writer, "nonce", HttpContext.Current.GetNonce());
            WriteLiteralTo(writer, " id=\"" + id + "\" type=\"" + type + "\">");
        }

        /// <summary>
        /// Writes one action list item keyed by key, with the help key and a left-hand help
        /// position. key and help go in unencoded and must be plain identifiers, while the display
        /// text is encoded.
        /// </summary>
        private static void WriteActionMenuItem(TextWriter writer, HtmlHelper html, string key, string help, string text)
        {
            WriteLiteralTo(writer, "                <li data-key=\"" + key + "\" data-help=\"" + help + "\" data-help-position=\"left\" ");
            // html.Hide()'s output is written between the item's attributes and its closing
            // bracket.
            WriteTo(writer, html.Hide());
            WriteLiteralTo(writer, "><a>");
            WriteTo(writer, text);
            WriteLiteralTo(writer, "</a></li>\r\n");
        }

        /// <summary>
        /// Writes one list item for the password policy, with its text HTML-encoded.
        /// </summary>
        private static void WritePolicyItem(TextWriter writer, string text)
        {
            WriteLiteralTo(writer, "                <li>\r\n                    ");
            WriteTo(writer, text);
            WriteLiteralTo(writer, "\r\n                </li>\r\n");
        }
    }
}
