/*
 * Builds the custom actions API for a C# code package, given the cancellation token and the output
 * delegate that the API is created with.
 */
using System.Threading;
using Shared.Sql.Connection;
using Dorlavex.SharedModels.CustomActions;

namespace Dorlavex.Master.Helpers.CodeExecution
{
    public interface ICustomActionApiFactory
    {
        ICustomActionsAPI CreateFor(ICSharpCodePackage runnable, CancellationToken cancellationToken,
                                    OutputDelegate outputHandlers);
    }
}
