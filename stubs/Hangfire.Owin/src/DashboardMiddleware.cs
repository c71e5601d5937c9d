// Stand-in for Hangfire.Core's OWIN dashboard middleware: requests under the dashboard path go to Hangfire's
// dashboard route dispatchers, after the dashboard's authorization filters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Hangfire.Dashboard;
using Microsoft.Owin;

namespace Hangfire
{
    public class DashboardMiddleware : OwinMiddleware
    {
        private readonly PathString _pathMatch;
        private readonly DashboardOptions _options;
        private readonly JobStorage _storage;
        private readonly RouteCollection _routes;

        public DashboardMiddleware(OwinMiddleware next, string pathMatch, DashboardOptions options, JobStorage storage, RouteCollection routes)
            : base(next)
        {
            _pathMatch = new PathString(pathMatch);
            _options = options;
            _storage = storage;
            _routes = routes;
        }

        public override async Task Invoke(IOwinContext context)
        {
            if (!context.Request.Path.StartsWithSegments(_pathMatch, out var remaining))
            {
                await Next.Invoke(context);
                return;
            }
            var dashboardContext = new OwinDashboardContext(_storage ?? JobStorage.Current, _options, context, _pathMatch, remaining);
            var findResult = _routes.FindDispatcher(remaining.HasValue ? remaining.Value : "/");
            if (findResult == null)
            {
                await Next.Invoke(context);
                return;
            }
            foreach (var filter in _options.Authorization)
            {
                if (!filter.Authorize(dashboardContext))
                {
                    context.Response.StatusCode = context.Authentication.User?.Identity?.IsAuthenticated == true
                        ? (int)HttpStatusCode.Forbidden
                        : (int)HttpStatusCode.Unauthorized;
                    return;
                }
            }
            foreach (var filter in _options.AsyncAuthorization)
            {
                if (!await filter.AuthorizeAsync(dashboardContext))
                {
                    // A failing async filter always gives 401 here, while Hangfire answers 403 for
                    // a signed-in user, as the loop above does.
                    context.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
                    return;
                }
            }
            dashboardContext.UriMatch = findResult.Item2;
            await findResult.Item1.Dispatch(dashboardContext);
        }

        private class OwinDashboardContext : DashboardContext
        {
            public OwinDashboardContext(JobStorage storage, DashboardOptions options, IOwinContext context, PathString pathBase, PathString path)
                : base(storage, options)
            {
                Request = new OwinDashboardRequest(context, pathBase, path);
                Response = new OwinDashboardResponse(context);
            }
        }

        private class OwinDashboardRequest : DashboardRequest
        {
            private readonly IOwinContext _context;
            private readonly HttpContextBase _httpContext;

            public OwinDashboardRequest(IOwinContext context, PathString pathBase, PathString path)
            {
                _context = context;
                _httpContext = context.Get<HttpContextBase>("System.Web.HttpContextBase");
                PathBase = context.Request.PathBase.Value + pathBase.Value;
                Path = path.HasValue ? path.Value : "/";
            }

            public override string Method => _context.Request.Method;

            public override string Path { get; }

            public override string PathBase { get; }

            /// <summary>
            /// Without a System.Web context both addresses are null here, while Hangfire reads them
            /// from the OWIN request.
            /// </summary>
            public override string LocalIpAddress => _httpContext?.Request.ServerVariables["LOCAL_ADDR"];

            public override string RemoteIpAddress => _httpContext?.Request.UserHostAddress;

            public override string GetQuery(string key) => _context.Request.Query[key];

            public override Task<IList<string>> GetFormValuesAsync(string key)
            {
                IList<string> values = _httpContext?.Request.Form.GetValues(key)?.ToList() ?? new List<string>();
                return Task.FromResult(values);
            }
        }

        private class OwinDashboardResponse : DashboardResponse
        {
            private readonly IOwinContext _context;

            public OwinDashboardResponse(IOwinContext context)
            {
                _context = context;
            }

            public override string ContentType
            {
                get => _context.Response.ContentType;
                set => _context.Response.ContentType = value;
            }

            public override int StatusCode
            {
                get => _context.Response.StatusCode;
                set => _context.Response.StatusCode = value;
            }

            public override Stream Body => _context.Response.Body;

            public override void SetExpire(DateTimeOffset? value)
            {
                _context.Response.Headers["Expires"] = value?.ToString("r");
            }

            public override Task WriteAsync(string text)
            {
                return _context.Response.WriteAsync(text);
            }
        }
    }
}
