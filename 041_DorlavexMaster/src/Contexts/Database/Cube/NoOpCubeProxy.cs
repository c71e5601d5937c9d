using System.Collections.Generic;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts.Database.Cube
{
    /// <summary>
    /// Implementation to provide in place of an actual connection to a cube.  This class should be used when a connection to a database cannot be made.
    /// </summary>
    internal class NoOpCubeProxy : IFailSafeCubeProxy
    {
        /// <summary>
        /// Mirrors FailSafeCubeProxy with no logs: the start time is null and the log list is
        /// empty.
        /// </summary>
        public string BuildStartTime => null;

        public List<CubeLogLine> GetBuildLogs(int? top = null) => new List<CubeLogLine>();
    }
}
