/*
 * A single Run step that works on a MasterContext supplied by the caller.
 */
namespace Dorlavex.Models.Hangfire.DatabaseBuild
{
    public interface ICancelBuildsHungInHangfire
    {
        void Run(Dorlavex.Master.MasterContext masterContext);
    }
}
