/*
 * Holds the licensed module set exposed through the query-layer interface.
 */
using Dorlavex.Query;

namespace Dorlavex.Master.Licencing;

public class Licences : ILicences
{
    public IModules Modules { get; set; }
}
