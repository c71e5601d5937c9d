/*
 * Checks an HTTP request's anti-forgery data using the master context.
 */
using Dorlavex.Master.Contexts;

namespace Dorlavex.Security.AntiForgery
{
    public interface IAntiForgeryValidation
    {
        void ValidateRequest(System.Web.HttpRequestBase request, IMasterContext masterContext);
    }
}
