using Dorlavex.Sync.Entities;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Dorlavex.Sync.DataLoad.Logging;
using Dorlavex.Sync.DataLoad;

namespace Dorlavex.Sync.Processing.Source
{
    /// <summary>
    /// Builds a SHA-256 fingerprint of a source's structure so a structural change gives a
    /// different hash.
    /// </summary>
    internal class SourceHashProvider : ISourceHashProvider
    {
        public string GetSourceHash(EFSource source)
        {
            // Hash should have a predictable order for fields that don't matter / stay consistent.
            //  Foreign key fields should NOT be included in hash (they would be positionally dependent), instead they should be recursively referenced here similarly to the source/item structure


            var stringToHash = new StringBuilder();

            stringToHash.Append("SOURCE:" + source.Type + ":" + source.Name + "\n");

            // Sorting items and columns by name makes the hash independent of load order.
            foreach (var item in source.Items.OrderBy(item => item.Name))
            {
                stringToHash.Append("\tITEM:" + item.Type + ":" + item.Name + "\n");


                // View items hash their SQL and ignore columns; other items hash columns and
                // ignore SQL.
                if (item.IsView) // For view items the SQL is part of the hash
                    stringToHash.Append("\t\tSQL:" + item.SQL + "\n");

                else
                {
                    // For non-view items the columns are part of the hash
                    foreach (var column in item.Columns.OrderBy(col => col.Name))
                    {
                        stringToHash.Append("\t\tCOLUMN:" + column.Type + ":" + column.Name + "\n");
                    }
                }


            }

            var stringData = stringToHash.ToString();
            var data = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(stringData));
            // Returns 64 uppercase hex characters with no separators.
            return BitConverter.ToString(data).Replace("-", "");
        }
    }
}
