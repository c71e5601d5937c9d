using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.WebPages;
using System.Xml.Linq;
using Microsoft.AspNet.Identity.Owin;

namespace Dorlavex.Tests.Views
{
    /// <summary>
    /// Renders a view as the precompiled site does: the virtual path is looked up in the map the program uses
    /// (013_Dorlavex/precompiled/*.compiled: virtualPath, assembly, type), and the view, its view-starts, layouts and
    /// partials are all created from that map, through MVC's RazorViewEngine/RazorView and Web Pages' page hierarchy.
    /// The request is a real System.Web HttpContext (HttpContext.Current is set while the view renders), with the
    /// program's routes.
    /// </summary>
    internal static class ViewRendering
    {
        private static readonly Lazy<Dictionary<string, string[]>> Map = new Lazy<Dictionary<string, string[]>>(ReadMap);

        /// <summary>
        /// Renders <paramref name="virtualPath"/> (e.g. "~/Views/Security/SignIn.cshtml") as an action's view; the model
        /// is built once the request is current (the standard page models read it).
        /// </summary>
        public static string Render(string virtualPath, Func<object> model = null, Action<ViewDataDictionary> viewData = null,
            string controller = "Home", string area = null)
        {
            lock (Map)
            {
                var engine = new MapViewEngine();
                ViewEngines.Engines.Clear();
                ViewEngines.Engines.Add(engine);
                SetVirtualPathFactory(engine);
                if (RouteTable.Routes.Count == 0)
                    ASP.global_asax.RegisterRoutes(RouteTable.Routes);

                // The application at "/" of a web root of its own; the pages' bundle files are the empty placeholders
                // 013_Dorlavex/Content ships, where the requests map their paths.
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
                AppDomain.CurrentDomain.SetData(".appPath", WebRoot);
                return Render(engine, virtualPath, model, viewData, controller, area);
            }
        }

        private static readonly string WebRoot = Path.Combine(Path.GetTempPath(), "dorlavex-views-" + System.Diagnostics.Process.GetCurrentProcess().Id) + Path.DirectorySeparatorChar;

        private static string Render(MapViewEngine engine, string virtualPath, Func<object> model, Action<ViewDataDictionary> viewData, string controller, string area)
        {
            var http = new HttpContext(new WorkerRequest(controller + "/" + Path.GetFileNameWithoutExtension(virtualPath)));
            // The request's AppContext is made from the master database, which isn't here: the views find an empty one
            // (off the hosted service, IsOnCloud is false and nothing else is read of it by the shared views).
            http.GetOwinContext().Set((AppContext)FormatterServices.GetUninitializedObject(typeof(AppContext)));
            var before = HttpContext.Current;
            HttpContext.Current = http;
            try
            {
                var requestContext = http.Request.RequestContext;
                requestContext.RouteData.Values["controller"] = controller;
                requestContext.RouteData.Values["action"] = Path.GetFileNameWithoutExtension(virtualPath);
                if (area != null)
                    requestContext.RouteData.DataTokens["area"] = area;
                var controllerContext = new ControllerContext(requestContext, new EmptyController());
                var data = new ViewDataDictionary(model?.Invoke());
                viewData?.Invoke(data);

                var view = engine.CreateMappedView(controllerContext, virtualPath);
                var writer = new StringWriter();
                view.Render(new ViewContext(controllerContext, view, data, new TempDataDictionary(), writer), writer);
                return writer.ToString();
            }
            finally
            {
                HttpContext.Current = before;
            }
        }

        /// <summary>The type the map names for a virtual path, or null when the path is not mapped.</summary>
        public static Type MappedType(string virtualPath)
        {
            if (!Map.Value.TryGetValue(Normalize(virtualPath), out var entry))
                return null;
            return Assembly.Load(new AssemblyName(entry[0])).GetType(entry[1], throwOnError: true);
        }

        private static string Normalize(string virtualPath)
        {
            return virtualPath.StartsWith("~", StringComparison.Ordinal) ? virtualPath.Substring(1) : virtualPath;
        }

        /// <summary>The checkout's web root, 013_Dorlavex: the precompiled map and the Content placeholders.</summary>
        private static string SiteRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "013_Dorlavex", "precompiled")))
                    dir = dir.Parent;
                if (dir == null)
                    throw new DirectoryNotFoundException("013_Dorlavex/precompiled not found above " + AppDomain.CurrentDomain.BaseDirectory);
                return Path.Combine(dir.FullName, "013_Dorlavex");
            }
        }

        private static Dictionary<string, string[]> ReadMap()
        {
            return Directory.GetFiles(Path.Combine(SiteRoot, "precompiled"), "*.compiled")
                .Select(file => XDocument.Load(file).Root)
                .Where(entry => (string)entry.Attribute("resultType") == "3")
                .ToDictionary(entry => (string)entry.Attribute("virtualPath"),
                    entry => new[] { (string)entry.Attribute("assembly"), (string)entry.Attribute("type") },
                    StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Web Pages finds view-starts and layouts through VirtualPathFactoryManager.Instance; the precompiled site's
        /// default factory there (the BuildManager) needs a hosted application, so the map's factory takes its place.
        /// </summary>
        private static void SetVirtualPathFactory(IVirtualPathFactory factory)
        {
            var managerType = typeof(VirtualPathFactoryManager);
            var manager = managerType.GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var factories = (LinkedList<IVirtualPathFactory>)managerType
                .GetField("_virtualPathFactories", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
            factories.Clear();
            factories.AddFirst(factory);
        }

        private sealed class EmptyController : Controller
        {
        }

        /// <summary>A request to the application at "/" of <see cref="WebRoot"/>.</summary>
        private sealed class WorkerRequest : SimpleWorkerRequest
        {
            public WorkerRequest(string page) : base("/", WebRoot, page, "", new StringWriter())
            {
            }

            public override string MapPath(string virtualPath) =>
                Path.Combine(SiteRoot, virtualPath.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>The program's view engine (RazorViewEngine, Global.asax removes the Web Forms one) over the map.</summary>
        private sealed class MapViewEngine : RazorViewEngine, IVirtualPathFactory
        {
            public IView CreateMappedView(ControllerContext controllerContext, string virtualPath)
            {
                if (!Exists(virtualPath))
                    throw new InvalidOperationException(virtualPath + " is not in 013_Dorlavex/precompiled");
                return CreateView(controllerContext, virtualPath, null);
            }

            protected override bool FileExists(ControllerContext controllerContext, string virtualPath) => Exists(virtualPath);

            protected override IView CreateView(ControllerContext controllerContext, string viewPath, string masterPath) =>
                new MapView(controllerContext, viewPath, masterPath, true, FileExtensions, ViewPageActivator);

            protected override IView CreatePartialView(ControllerContext controllerContext, string partialPath) =>
                new MapView(controllerContext, partialPath, null, false, FileExtensions, ViewPageActivator);

            public bool Exists(string virtualPath) => Map.Value.ContainsKey(Normalize(virtualPath));

            public object CreateInstance(string virtualPath) => Activator.CreateInstance(MappedType(virtualPath));
        }

        /// <summary>RazorView, with the page created from the map instead of by the BuildManager.</summary>
        private sealed class MapView : RazorView
        {
            public MapView(ControllerContext controllerContext, string viewPath, string layoutPath, bool runViewStartPages,
                IEnumerable<string> viewStartFileExtensions, IViewPageActivator activator)
                : base(controllerContext, viewPath, layoutPath, runViewStartPages, viewStartFileExtensions, activator)
            {
            }

            public override void Render(ViewContext viewContext, TextWriter writer) =>
                RenderView(viewContext, writer, Activator.CreateInstance(MappedType(ViewPath)));
        }
    }
}
