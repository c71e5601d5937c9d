/*
 * Exposes a cube's build start time as a string and its build log lines, with an optional top
 * count.
 */
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts.Database.Cube
{
    public interface IFailSafeCubeProxy
    {
        string BuildStartTime { get; }

        List<CubeLogLine> GetBuildLogs(int? top = null);
    }

}
