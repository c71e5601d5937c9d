/*
 * Resolves an IAppContext from the current session.
 */
using Shared.App.Session;
using Shared.Web.Infrastructure;

namespace Dorlavex.Models.Hangfire.Context
{
    public interface IAppContextProvider
    {
        IAppContext Get(ICurrentSession currentSession);
    }
}
