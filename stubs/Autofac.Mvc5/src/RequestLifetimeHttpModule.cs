// Stand-in for Autofac.Integration.Mvc.RequestLifetimeHttpModule: disposes the request's lifetime scope when the
// request ends. Registered at application start like the library's own.
using System;
using System.Web;

[assembly: PreApplicationStartMethod(typeof(Autofac.Integration.Mvc.PreApplicationStartCode), "Start")]

namespace Autofac.Integration.Mvc
{
    public static class PreApplicationStartCode
    {
        private static bool _startWasCalled;

        public static void Start()
        {
            if (_startWasCalled)
            {
                return;
            }
            _startWasCalled = true;
            HttpApplication.RegisterModule(typeof(RequestLifetimeHttpModule));
        }
    }

    public class RequestLifetimeHttpModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.EndRequest += (sender, e) => AutofacDependencyResolver.EndRequestLifetimeScope(((HttpApplication)sender).Context);
        }

        public void Dispose()
        {
        }
    }
}
