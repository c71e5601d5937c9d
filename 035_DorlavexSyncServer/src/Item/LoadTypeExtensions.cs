/*
 * Classifies load types: by key, by real time and by date count as incremental, while the narrower
 * check leaves out by date; snapshot and full match neither.
 */
namespace Dorlavex.Sync.Server.Item
{
    public static class LoadTypeExtensions
    {
        public static bool IsIncremental(this LoadType loadType)
        {
            return loadType == LoadType.IncrementalByKey
                || loadType == LoadType.IncrementalByRealTime
                || loadType == LoadType.IncrementalByDate;
        }

        public static bool IsIncrementalByKeyOrRealTime(this LoadType loadType)
        {
            return loadType == LoadType.IncrementalByKey
                || loadType == LoadType.IncrementalByRealTime;
        }
    }
}
