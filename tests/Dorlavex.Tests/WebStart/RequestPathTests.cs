/*
 * Exercises the steps a request passes through before a controller runs, mostly by reaching
 * private members through reflection. Tests that need the application's Web.config find it by
 * walking up from the test output folder to 013_Dorlavex. Work that reads settings the way the
 * host does runs in a separate AppDomain through InWebDomain, which returns one value stored under
 * the key "result". Other tests check the session id manager, the OWIN stage split, the setting
 * keys in Web.config and the licence rows of the master SQL script.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.SessionState;
using System.Xml.Linq;
using Dorlavex.App;
using Dorlavex.Controllers;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Licencing;
using Dorlavex.Models.Master;
using Microsoft.AspNet.Identity;
using Microsoft.Owin.Builder;
using Microsoft.Owin.Host.SystemWeb;
using Microsoft.Owin.Security.Cookies;
using Owin;
using Shared.App;
using Shared.App.Session;
using Shared.Web.Security;
using Xunit;

namespace Dorlavex.Tests.WebStart
{
    /// <summary>
    /// What every request goes through before a controller's work: the request's AppContext and its connection
    /// strings, the session ids, the OWIN stages, the settings the code reads and the master script's licence rows.
    /// </summary>
    public class RequestPathTests
    {
        /// <summary>
        /// Each call gives a fresh context for a request to /Security/SignOut with no cookies,
        /// writing its response to a throwaway StringWriter. Because of this, tests share no
        /// cookies or items.
        /// </summary>
        private static HttpContext NewHttpContext() =>
            new HttpContext(new HttpRequest("", "http://127.0.0.1/Security/SignOut", ""), new HttpResponse(new StringWriter()));

        private static string WebRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs one parent folder at a time until one holds 013_Dorlavex/Web.config, so the
            // file is found from any output folder depth.
            while (!File.Exists(Path.Combine(dir.FullName, "013_Dorlavex", "Web.config")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "013_Dorlavex");
        }

        private static XElement WebConfig() => XElement.Load(Path.Combine(WebRoot(), "Web.config"));

        [Fact]
        public void The_request_context_is_looked_up_under_Mono()
        {
            // No session: the context can't be built, and the lookup answers null as it says.
            var httpContext = NewHttpContext();
            // The context's owin.Environment item is an empty dictionary, so the lookup finds an
            // environment with nothing in it.
            httpContext.Items["owin.Environment"] = new Dictionary<string, object>();

            Assert.Null(AppContext.GetOrCreateFromHttpContext(httpContext));
        }

        [Fact]
        public void An_AppContext_reads_its_provider_as_connection_strings_up_to_the_first_SQL_call()
        {
            // Port 1 with a one-second timeout makes every connection attempt fail fast. The test
            // passes on SqlException, which shows that construction got as far as a SQL call.
            const string nowhere = "Data Source=127.0.0.1,1;Connect Timeout=1";
            var provider = new CloudConnectionStringProvider(new ConnectionStrings(nowhere, nowhere, nowhere, nowhere));

            Assert.Throws<SqlException>(() => new AppContext(CurrentSession.CreateExplicit("dorlavex", null, new IsCloudy()), provider));
        }

        [Fact]
        public void The_session_id_manager_Web_config_names_makes_the_Guids_the_code_parses()
        {
            // Type.GetType with true throws when the name in sessionIDManagerType cannot be
            // loaded, so a wrong name fails the test instead of passing unnoticed.
            var type = (string)WebConfig().Element("system.web").Element("sessionState").Attribute("sessionIDManagerType");
            var manager = (ISessionIDManager)Activator.CreateInstance(Type.GetType(type, true));

            Assert.True(Guid.TryParse(manager.CreateSessionID(NewHttpContext()), out _));
        }

        [Fact]
        public void A_request_without_a_Guid_session_cookie_gets_a_new_Guid_session()
        {
            // As Mono's session module joins the manager Web.config names: no id read, so a new one is made and sent.
            var type = (string)WebConfig().Element("system.web").Element("sessionState").Attribute("sessionIDManagerType");
            var manager = (ISessionIDManager)Activator.CreateInstance(Type.GetType(type, true));
            manager.Initialize();
            var firstVisit = NewHttpContext();

            // A first visit carries no cookie, so no id is read.
            Assert.Null(manager.GetSessionID(firstVisit));
            // SaveSessionID writes the new id as the ASP.NET_SessionId response cookie, and that
            // value must parse as a Guid.
            manager.SaveSessionID(firstVisit, manager.CreateSessionID(firstVisit), out _, out _);
            Assert.True(Guid.TryParse(firstVisit.Response.Cookies["ASP.NET_SessionId"].Value, out _));

            var forged = NewHttpContext();
            forged.Request.Cookies.Add(new HttpCookie("ASP.NET_SessionId", "not-a-guid"));
            // A cookie value that is not a Guid reads as no id at all. A Guid value is returned
            // unchanged.
            Assert.Null(manager.GetSessionID(forged));
            var known = NewHttpContext();
            var id = Guid.NewGuid().ToString();
            known.Request.Cookies.Add(new HttpCookie("ASP.NET_SessionId", id));
            Assert.Equal(id, manager.GetSessionID(known));
        }

        // What reads the web application's settings runs in a domain set up as the host does; it hands back what it saw.
        private static object InWebDomain(CrossAppDomainDelegate callback)
        {
            // The new domain loads from the test output folder. The .appPath and .appVPath entries
            // give it the web root and "/" as its physical and virtual application paths.
            var domain = AppDomain.CreateDomain("web", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                domain.SetData(".appPath", WebRoot() + "/");
                domain.SetData(".appVPath", "/");
                // The callback runs inside the new domain, so it must be a static method that
                // captures no state. It reports through SetData("result") on its own domain, and
                // the value is read back here before the domain is unloaded in finally, which also
                // runs when the callback throws.
                domain.DoCallBack(callback);
                return domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void Sign_out_sends_a_new_Guid_session_id()
        {
            Assert.True(Guid.TryParse((string)InWebDomain(SignOut), out _));
        }

        private static void SignOut()
        {
            HttpContext.Current = NewHttpContext();
            // GetUninitializedObject creates the controller without running any constructor, so
            // none of its dependencies are needed to call the private CreateNewSessionID.
            var controller = FormatterServices.GetUninitializedObject(typeof(SecurityController));
            typeof(SecurityController).GetMethod("CreateNewSessionID", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, null);
            // The new id is read from the response cookie, which is the value the client would
            // receive.
            AppDomain.CurrentDomain.SetData("result", HttpContext.Current.Response.Cookies["ASP.NET_SessionId"].Value);
        }

        [Fact]
        public void An_API_request_gets_the_writable_session_the_application_asks_for()
        {
            Assert.Equal("writable", InWebDomain(ApiRequest));
        }

        // The application's request events as Mono's pipeline raises them for a Web API route, then Mono's session module.
        private static void ApiRequest()
        {
            var context = HttpContext.Current = NewHttpContext();
            // A Web API controller handler with empty route data makes the request look like an
            // API route to the application's event handlers.
            context.Handler = new System.Web.Http.WebHost.HttpControllerHandler(new System.Web.Routing.RouteData());
            var application = new MvcApplication();
            // The private context field is set by hand so that the application's handlers see this
            // request's context.
            typeof(HttpApplication).GetField("context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(application, context);
            var factory = typeof(HttpApplication).Assembly.GetType("System.Web.HttpApplicationFactory");
            factory.GetField("app_start_needed", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(factory.GetField("theFactory", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null), false);
            // The two handlers run in pipeline order, post-authorize and then post-map-handler,
            // before session state is acquired.
            foreach (var stage in new[] { "Application_PostAuthorizeRequest", "Application_PostMapRequestHandler" })
                typeof(MvcApplication).GetMethod(stage, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(application, null);
            var sessions = new SessionStateModule();
            sessions.Init(application);
            // Init subscribes the module to the application. Calling OnAcquireRequestState
            // directly then attaches whatever session the earlier handlers asked for.
            typeof(SessionStateModule).GetMethod("OnAcquireRequestState", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sessions, new object[] { application, EventArgs.Empty });
            // The three outcomes keep a failure readable: no session, a read-only session or a
            // writable one.
            AppDomain.CurrentDomain.SetData("result", context.Session == null ? "none" : context.Session.IsReadOnly ? "read-only" : "writable");
        }

        [Fact]
        public async Task What_follows_the_cookie_stage_runs_at_PreHandlerExecute()
        {
            // Counts how often the per-context MemoryStream is created, to show which stage runs
            // the middleware that follows the cookie stage.
            var created = 0;
            var startup = new Action<IAppBuilder>(app =>
            {
                app.UseCookieAuthentication(new CookieAuthenticationOptions { AuthenticationType = DefaultAuthenticationTypes.ApplicationCookie });
                app.CreatePerOwinContext(() => { created++; return new MemoryStream(); });
                app.Use<PreAuthServicesMiddlewares>();
            });
            // BuildStages is a private static method of OwinHttpModule. It splits the startup's
            // pipeline into pairs of stage name and entry point, in run order.
            var stages = (List<KeyValuePair<string, Func<IDictionary<string, object>, Task>>>)typeof(OwinHttpModule)
                .GetMethod("BuildStages", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new AppBuilder(), startup });
            // Only request headers are supplied, so the cookie stage finds no authentication
            // cookie to read.
            var environment = new Dictionary<string, object> { ["owin.RequestHeaders"] = new Dictionary<string, string[]>() };

            Assert.Equal(new[] { "Authenticate", "PreHandlerExecute" }, stages.Select(s => s.Key));
            await stages[0].Value(environment);
            // After the Authenticate stage nothing has been created. Running PreHandlerExecute
            // creates the per-context object exactly once.
            Assert.Equal(0, created);
            await stages[1].Value(environment);
            Assert.Equal(1, created);
        }

        [Fact]
        public void Web_config_holds_every_setting_the_code_reads()
        {
            var keys = WebConfig().Element("appSettings").Elements("add").Select(a => (string)a.Attribute("key"));

            // Except leaves only the listed keys that Web.config lacks, so a failure names them.
            // Key matching is case-sensitive.
            Assert.Empty(new[] { "DorlavexConnectBucketRegion", "DorlavexConnectBucketName", "CustomActionAssetsBucketRegion", "CustomActionAssetsBucketName",
                "AWSKMSKey", "FederatedApiUrl", "BFAppBaseUrl", "FrontendAssetsBaseUrl", "HeapAnalyticsId", "UserPilotToken", "EnableCSharpCustomActionDebugInfo",
                "ApplicationBranding", "Environment", "ServiceName", "ResponseLoggingEnabled", "timeout", "DorlavexRegionID", "StatsigSdkKey", "DorlavexSameSite" }.Except(keys));
        }

        [Fact]
        public void The_master_script_s_licence_rows_answer_not_licensed()
        {
            var script = new ResourceManager("Dorlavex.Master.Sql.Sql", typeof(LicenceHelper).Assembly).GetString("DorlavexMaster");
            var settings = new GlobalSettings();
            // Each match of a fragment shaped like VALUES (N'Name', N'Value'); stores that name
            // and value. The lazy value group stops at the first "');" it meets, and a name seen
            // twice keeps its last value.
            foreach (Match row in Regex.Matches(script, @"VALUES \(N'(\w+)', N'(.*?)'\);"))
                settings.Values[row.Groups[1].Value] = row.Groups[2].Value;

            // The licence context gets null as its first argument, these global rows and a
            // LicenceHelper. IsLicenceKeyValid must answer false for the rows read from the
            // script.
            Assert.False(new LicenceSettingContext(null, settings, new LicenceHelper()).IsLicenceKeyValid());
        }

        // The global rows as BaseSettingContext reads them: a missing row is null, a blank flag its default.
        private class GlobalSettings : IBaseSettingContext
        {
            /// <summary>
            /// Names match without regard to case, so a row stored as ABC is found by the name abc.
            /// </summary>
            public Dictionary<string, string> Values { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public string GetGlobalSettingValueOrDefault(string name) => Values.TryGetValue(name, out var v) ? v : null;
            /// <summary>
            /// A missing row, or one that is not a boolean such as "", reads as defaultValue.
            /// bool.TryParse accepts "True" and "true" alike.
            /// </summary>
            public bool FindGlobalValue_Bool(string name, bool defaultValue = false) => bool.TryParse(GetGlobalSettingValueOrDefault(name), out var b) ? b : defaultValue;
            /// <summary>
            /// Unlike FindGlobalValue_Bool, a row that exists but is not a boolean, such as "",
            /// reads false rather than defaultValue. Only a missing row gives the default.
            /// </summary>
            public bool FindFeatureFlagSettingForCurrentUser(string settingName, bool defaultValue = false) =>
                GetGlobalSettingValueOrDefault(settingName) is { } v ? bool.TryParse(v, out var b) && b : defaultValue;

            /// <summary>
            /// Every member from here down throws NotSupportedException, so the licence check fails
            /// the test if it reaches a member these rows do not model.
            /// </summary>
            public T GetGlobalSettingValueOrDefault<T>(string name) => throw new NotSupportedException();
            public string GetCurrentUserSettingValueOrDefault(string name) => throw new NotSupportedException();
            public T GetCurrentUserSettingValueOrDefault<T>(string name) => throw new NotSupportedException();
            public string GetDatabaseSettingValueOrDefault(string name, int databaseID) => throw new NotSupportedException();
            public T GetDatabaseSettingValueOrDefault<T>(string name, int databaseID) => throw new NotSupportedException();
            public bool FindFeatureFlagSettingForUser(string settingName, int userID, bool defaultValue = false) => throw new NotSupportedException();
            public int? FindGlobalValue_Int(string name) => throw new NotSupportedException();
            public IList<T> FindGlobalValue_List<T>(string name) => throw new NotSupportedException();
            public string FindUserValue(string name, int userID) => throw new NotSupportedException();
            public int? FindUserIDBySettingValue(string name, string value) => throw new NotSupportedException();
            public void RemoveUserSetting(string name, int userID) => throw new NotSupportedException();
            public void SetUserValue(string name, int userID, string value, bool encrypted = false) => throw new NotSupportedException();
            public void SetGlobalValue(string name, string value, bool encrypted = false) => throw new NotSupportedException();
            public void SetGlobalValue_Bool(string name, bool value) => throw new NotSupportedException();
            public void SetGlobalValue_Int(string name, int value) => throw new NotSupportedException();
            public void SetGlobalValue_List<T>(string name, IList<T> value) => throw new NotSupportedException();
            public void SetSettingValue(EFSetting setting, string name, string value, int? databaseID = null, bool isEncrypted = false) => throw new NotSupportedException();
        }
    }
}
