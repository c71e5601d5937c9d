/*
 * Finds the session's principal, returning null when there is none.
 */
using Dorlavex.Master.Security;
using Shared.Web.Infrastructure;

namespace Dorlavex.Controllers.API
{
    public interface ISessionPrincipalProvider
    {
        Principal? FindSessionPrincipal();
    }
}
