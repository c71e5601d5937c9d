namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// Session logs (source or item sync logs) of the sync tables, with the latest per entity kept until Invalidate.
    /// </summary>
    public interface ISessionLogCache<T>
        where T : class
    {
        T GetLatestLogForEntity(int entityID);

        T GetLatestSuccessfulLogForEntity(int entityID);

        T Find(int logID);

        void Invalidate();
    }
}
