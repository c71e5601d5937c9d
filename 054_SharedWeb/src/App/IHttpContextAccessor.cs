/*
 * Lets consumers get a request's HttpContextBase through an injectable abstraction.
 */
using System.Web;

namespace Shared.Web.App
{
    public interface IHttpContextAccessor
    {
        HttpContextBase HttpContext { get; }
    }
}
