/*
 * Exposes one settable Modules value of type IModules.
 */
using Dorlavex.Query;

namespace Dorlavex.Master.Licencing
{
    public interface ILicences
    {
        IModules Modules { get; set; }
    }
}
