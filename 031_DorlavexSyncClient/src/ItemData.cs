/*
 * Holds records as a list of string-to-string dictionaries; the parameterless constructor starts
 * with an empty list rather than null.
 */
using System.Collections.Generic;

namespace Dorlavex.Sync.Client
{
    public class ItemData
    {
        public List<Dictionary<string, string>> Records { get; set; }

        public ItemData(List<Dictionary<string, string>> records)
        {
            Records = records;
        }

        public ItemData()
        {
            this.Records = new List<Dictionary<string, string>>();
        }
    }
}
