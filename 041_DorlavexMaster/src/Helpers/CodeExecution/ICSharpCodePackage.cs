/*
 * An IRunnable that can also create an IParametersAPI instance.
 */
using Dorlavex.SharedModels.CustomActions;

namespace Dorlavex.Master.Helpers.CodeExecution
{
    public interface ICSharpCodePackage : IRunnable
    {
        IParametersAPI CreateParametersApi();
    }
}
