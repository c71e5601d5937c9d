// Stand-in for Hangfire.Core's IAppBuilder extensions. UseHangfireServer starts the real BackgroundJobServer and
// stops it when the host shuts down; UseHangfireDashboard serves Hangfire's own dashboard pages under a path.
using System;
using System.Threading;
using Hangfire.Dashboard;
using Microsoft.Owin.BuilderProperties;
using Owin;

namespace Hangfire
{
    public static class AppBuilderExtensions
    {
        public static IAppBuilder UseHangfireServer(this IAppBuilder builder, BackgroundJobServerOptions options)
        {
            return builder.UseHangfireServer(options, JobStorage.Current);
        }

        public static IAppBuilder UseHangfireServer(this IAppBuilder builder, BackgroundJobServerOptions options, JobStorage storage)
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }
            // A null options or storage falls back to defaults here, while Hangfire's own
            // UseHangfireServer throws ArgumentNullException.
            var server = new BackgroundJobServer(options ?? new BackgroundJobServerOptions(), storage ?? JobStorage.Current);
            var token = new AppProperties(builder.Properties).OnAppDisposing;
            if (token != CancellationToken.None)
            {
                token.Register(() =>
                {
                    server.SendStop();
                    server.Dispose();
                });
            }
            return builder;
        }

        public static IAppBuilder UseHangfireDashboard(this IAppBuilder builder)
        {
            return builder.UseHangfireDashboard("/hangfire");
        }

        public static IAppBuilder UseHangfireDashboard(this IAppBuilder builder, string pathMatch, DashboardOptions options = null, JobStorage storage = null)
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }
            return builder.Use(typeof(DashboardMiddleware), pathMatch, options ?? new DashboardOptions(), storage, DashboardRoutes.Routes);
        }
    }
}
