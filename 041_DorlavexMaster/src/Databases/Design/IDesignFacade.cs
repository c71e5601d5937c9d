/*
 * Exposes a design's parent dimensions, dimensions, streams and measures as collections, and lets
 * a caller add a data pool item to a dimension and map a data item's SQL column to a dimension.
 */
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Master.DataProvenance;
using CSharpFunctionalExtensions;
using Dorlavex.ETL;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Groupings;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Databases.Design
{
    public interface IDesignFacade
    {
        ParentDimensionCollection ParentDimensions { get; }

        DimensionCollection Dimensions { get; }

        StreamCollection Streams { get; }

        MeasureCollection Measures { get; }

        /// <summary>
        /// The wrapper returned here is the type that MapLinkField and Map take as their source
        /// item.
        /// </summary>
        Result<DataItemWrapper> AddDataItem(AbstractDimension dimension, DataPoolItem dataPoolItem);

        Result MapLinkField(DataItemWrapper fromDataItem, SqlColumnName fromColumnName, AbstractDimension toDimension);

        Result Map(DataItemWrapper fromDataItem, SqlColumnName fromColumnName, ChildDimension toChildDimension);
    }
}
