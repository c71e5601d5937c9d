using System.Collections.Generic;
using Dorlavex.Sync.CrossRuntime;

namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// The organisation's custom period types (with their periods), as the sync runtime sees them.
    /// </summary>
    public interface ICustomPeriodTypeProvider
    {
        IEnumerable<CustomPeriodType> GetCustomPeriodTypes();
    }
}
