/*
 * Maps build statuses to the strings used in notifications, with each name mapping to itself; the
 * map is built on first use and also holds Building and Queued.
 */
using Shared.Extensions;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Constants
{
    public static class BuildNotificationStatuses
    {
        private static Dictionary<string, string> _statusKeyValueMap;
        public static Dictionary<string, string> StatusKeyValueMap
        {
            get
            {
                if(_statusKeyValueMap == null)
                {
                    // Key and value are both taken from each key of the BuildStatus dictionary, so
                    // every entry maps a name to itself.
                    _statusKeyValueMap = typeof(BuildStatus).AsDictionary().ToDictionary(kv => kv.Key, kv => kv.Key);
                    // Add throws on a duplicate, so neither Building nor Queued may already be
                    // among the enum-derived keys.
                    _statusKeyValueMap.Add("Building", "Building");
                    _statusKeyValueMap.Add("Queued", "Queued");
                }

                return _statusKeyValueMap;
            }
        }

        public static string Convert(BuildStatus buildStatus)
        {
            // The lookup uses the enum member's name; a name missing from the map throws
            // KeyNotFoundException.
            return StatusKeyValueMap[buildStatus.ToString()];
        }
    }
}
