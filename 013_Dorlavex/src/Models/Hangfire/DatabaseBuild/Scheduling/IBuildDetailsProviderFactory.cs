/*
 * Creates an IBuildDetailsProvider bound to a given app context.
 */
using Shared.Web.Infrastructure;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public interface IBuildDetailsProviderFactory
    {
        IBuildDetailsProvider Create(IAppContext appContext);
    }
}
