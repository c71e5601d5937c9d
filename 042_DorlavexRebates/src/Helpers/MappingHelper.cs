using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Dapper;
using Dorlavex.Rebates.Entities;

namespace Dorlavex.Rebates.Helpers
{
    /// <summary>
    /// Finds the RBTMapping row that points a rebate at a database element (a dimension, measure or
    /// stream, by name), adding one when none exists yet. A new row is saved with the caller's
    /// changes.
    /// </summary>
    public class MappingHelper
    {
        public MappingHelper(RebatesContext rebatesContext)
        {
            RebatesContext = rebatesContext;
        }

        private RebatesContext RebatesContext { get; }

        /// <param name="type">BRANCH, SCALAR or STREAM, as RBTMapping stores it.</param>
        public RBTMapping GetOrCreateMapping(int? databaseId, string mappedToName, string type)
        {
            var mappings = RebatesContext.Entities.RBTMappings;
            var mapping = mappings.Local.FirstOrDefault(m => m.DatabaseId == databaseId && m.MappedToName == mappedToName && m.Type == type)
                          ?? mappings.FirstOrDefault(m => m.DatabaseId == databaseId && m.MappedToName == mappedToName && m.Type == type);
            if (mapping != null)
            {
                return mapping;
            }

            mapping = new RBTMapping
            {
                ID = Guid.NewGuid(),
                Type = type,
                MappedToID = GetMappedToID(databaseId.Value, mappedToName, type),
                MappedToName = mappedToName,
                DatabaseId = databaseId
            };
            mappings.Add(mapping);
            return mapping;
        }

        /// <summary>
        /// The element's ID in the database; throws when no element has that name.
        /// </summary>
        private int GetMappedToID(int databaseId, string name, string type)
        {
            using (var connection = new SqlConnection(RebatesContext.Master.Databases.GetConnectionString(databaseId)))
            {
                return connection.QueryFirst<int>(GetElementSql(type), new { name });
            }
        }

        private static string GetElementSql(string type)
        {
            switch (type)
            {
                case "BRANCH":
                    return "SELECT ID FROM Branch WHERE Name = @name";
                case "SCALAR":
                    return "SELECT ID FROM Scalar WHERE Name = @name";
                case "STREAM":
                    return "SELECT ID FROM Streams WHERE Name = @name";
                default:
                    throw new InvalidDataException($"Unknown type: {type}");
            }
        }
    }
}
