/*
 * Describes a grouping automapping request: the mapping item's ID, the code column and the child
 * dimensions to map, each given by name and source column. Every value is set once in a
 * constructor, with no checks, and is exposed through read-only properties.
 */
using Dorlavex.ETL;
using Dorlavex.ETL.DatabaseDesigns;
using System.Collections.Generic;

namespace Dorlavex.Master.Databases.Design
{
    public class GroupingRequest
    {
        public GroupingRequest(int mappingItemId, SqlColumnName codeColumnName, IEnumerable<ChildDimensionRequest> childDimensions)
        {
            MappingItemId = mappingItemId;
            CodeColumnName = codeColumnName;
            ChildDimensions = childDimensions;
        }

        public int MappingItemId { get; }
        public SqlColumnName CodeColumnName { get; }
        /// <summary>
        /// The sequence is stored as passed, so a lazy sequence is evaluated again on each read.
        /// </summary>
        public IEnumerable<ChildDimensionRequest> ChildDimensions { get; }
    }

    public class ChildDimensionRequest
    {
        public ChildDimensionRequest(DimensionName name, SqlColumnName columnName)
        {
            Name = name;
            ColumnName = columnName;
        }

        public DimensionName Name { get; }
        public SqlColumnName ColumnName { get; }
    }
}
