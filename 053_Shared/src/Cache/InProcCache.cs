using System.Collections.Concurrent;
using System.Linq;

namespace Shared.Cache
{
    /// <summary>
    /// Values kept in this process per session (e.g. the organisation of a web session), by region
    /// and key. Without a session ID nothing is stored or found.
    /// </summary>
    public static class InProcCache
    {
        private static readonly ConcurrentDictionary<(string SessionID, string Region, string Key), object> s_values =
            new ConcurrentDictionary<(string, string, string), object>();

        public static void Set(string sessionID, string region, string key, object value)
        {
            if (sessionID == null) return;
            s_values[(sessionID, region ?? string.Empty, key ?? string.Empty)] = value;
        }

        /// <summary>
        /// False when there is no value, or it is not a <typeparamref name="T"/>.
        /// </summary>
        public static bool TryGetAs<T>(string sessionID, string region, string key, out T value)
        {
            if (sessionID != null && s_values.TryGetValue((sessionID, region ?? string.Empty, key ?? string.Empty), out var stored) && stored is T typed)
            {
                value = typed;
                return true;
            }

            value = default;
            return false;
        }

        public static bool TryRemove(string sessionID, string region, string key)
        {
            return sessionID != null && s_values.TryRemove((sessionID, region ?? string.Empty, key ?? string.Empty), out _);
        }

        /// <summary>
        /// Removes the session's values in the region, or in every region when none is given.
        /// </summary>
        public static void ClearSession(string sessionID, string region)
        {
            if (sessionID == null) return;
            foreach (var key in s_values.Keys.Where(k => k.SessionID == sessionID && (region == null || k.Region == region)).ToList())
                s_values.TryRemove(key, out _);
        }
    }
}
