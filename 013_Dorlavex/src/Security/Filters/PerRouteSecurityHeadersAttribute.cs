/*
 * Sends every security header and never strips one, because its repository factory returns null
 * and the base class treats null as all flags enabled.
 */
using Dorlavex.Master.Values;
using Dorlavex.Master.Repositories;

namespace Dorlavex.Security.Filters
{
    public class PerRouteSecurityHeadersAttribute : SecurityHeadersFilterAttribute
    {
        public PerRouteSecurityHeadersAttribute() : base(() => { return null; }) { }
    }
}
