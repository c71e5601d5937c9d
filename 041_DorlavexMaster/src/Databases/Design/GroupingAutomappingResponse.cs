/*
 * Carries a grouping automapping result: a correlation GUID plus one entry per mapped child
 * dimension. Each entry holds an integer ID, a global GUID, the dimension name and the source
 * column. All values are set once in constructors and exposed through read-only properties.
 */
using Dorlavex.ETL;
using Dorlavex.ETL.DatabaseDesigns;
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Databases.Design
{
    public class GroupingResponse
    {
        public GroupingResponse(Guid correlationId, IEnumerable<MappedChildDimensionResponse> childDimensions)
        {
            CorrelationId = correlationId;
            ChildDimensions = childDimensions;
        }

        public Guid CorrelationId { get; }
        /// <summary>
        /// The sequence is stored as passed, so a lazy sequence is evaluated again on each read.
        /// </summary>
        public IEnumerable<MappedChildDimensionResponse> ChildDimensions { get; }
    }

    public class MappedChildDimensionResponse
    {
        public MappedChildDimensionResponse(int id, Guid globalId, DimensionName name, SqlColumnName columnName)
        {
            Id = id;
            GlobalId = globalId;
            Name = name;
            ColumnName = columnName;
        }

        public int Id { get; }
        public Guid GlobalId { get; }
        public DimensionName Name { get; }
        public SqlColumnName ColumnName { get; }
    }
}
