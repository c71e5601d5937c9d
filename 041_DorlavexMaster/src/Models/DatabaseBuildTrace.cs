/*
 * Notes a build's view strategy, whether that strategy was experimental and whether views were
 * materialised; only this assembly can set these.
 */
using Dorlavex.Master.Helpers.DatabaseBuild;

namespace Dorlavex.Master.Models
{
    public class DatabaseBuildTrace
    {
        public BuildViewsStrategy BuildViewsStrategy { get; internal set; }
        public bool BuildViewsStrategyWasExperimental { get; internal set; }
        public bool ViewsWereMaterialised { get; internal set; }
    }
}
