/*
 * Turns a raw DataColumn into either a property column or a measure column. Company queries decide
 * by position alone: the first column is a property column and every other one is a measure
 * column. Other queries build a Column.Property, looking up dimension metadata through
 * DimensionMetadataGetter unless the query is a transaction query. A property that has a value
 * becomes a property column with links from the injected generator, and anything else becomes a
 * measure column.
 */
using System.Data;
using Dorlavex.Database.Metadata;
using static Dorlavex.Models.TableResult;
using Dorlavex.QueryModels;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.ColumnFactory
{
    internal class QueryResultColumnFactory
    {
        private const int DATACOLUMN_FIRST_ORDINAL = 0;

        public QueryResultColumnFactory(QueryXml queryXml, IPropertyColumnLinksGenerator internalLinks)
        {
            QueryXml = queryXml;
            InternalLinks = internalLinks;
        }

        private IPropertyColumnLinksGenerator InternalLinks { get; }

        private QueryXml QueryXml { get; }

        public Column CreateColumnFrom(DataColumn dataColumn, DatabaseMetadata databaseMetadata, int? levelNumber = null)
        {
            Dimension dimension = null;
            // Transaction queries skip the lookup, so Column.Property receives a null dimension.
            if (!QueryXml.IsCompany() && !QueryXml.IsTransaction())
            {
                dimension = new DimensionMetadataGetter(databaseMetadata.Dimensions, QueryXml).GetMatchingDimension(levelNumber);
            }
            else if (QueryXml.IsCompany())
            {
                if (dataColumn.Ordinal == DATACOLUMN_FIRST_ORDINAL)
                {
                    return new PropertyColumn(dataColumn, QueryXml, null, levelNumber);
                }

                return new MeasureColumn(dataColumn, QueryXml, levelNumber);
            }

            var property = new Column.Property(dataColumn, QueryXml, dimension, databaseMetadata);
            if (property.HasValue)
            {
                return new PropertyColumn(dataColumn, QueryXml, property, levelNumber)
                {
                    Links = property.GetLinks(InternalLinks)
                };
            }

            return new MeasureColumn(dataColumn, QueryXml, levelNumber);
        }
    }
}
