/*
 * One parameterless Execute call whose input comes from the implementation's state.
 */
namespace Dorlavex.Master.RealTime
{
    internal interface IRealTimeDatabaseUpdate
    {
        void Execute();
    }
}
