using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface ISyncScriptLogContext
    {
        /// <summary>
        /// Full listing of sync script logs.
        /// </summary>
        IEnumerable<SyncScriptLog> GetAll();
    }
}
