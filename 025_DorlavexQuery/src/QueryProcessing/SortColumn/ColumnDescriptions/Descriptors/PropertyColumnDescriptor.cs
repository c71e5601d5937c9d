namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors
{
    using System.Collections.Generic;
    using System.Linq;
    using Dorlavex.Database.Metadata;
    using static Dorlavex.QueryModels.QueryXml;
    using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

    /// <summary>
    /// Lists the property columns of the view, level by level when the query nests.
    /// </summary>
    internal class PropertyColumnDescriptor : IColumnDescriptor
    {
        public List<ColumnDescription> Describe(SortColumnIndexQuery query)
        {
            var columns = new List<ColumnDescription>();
            // When nesting, the view's levels are numbered 1 and up in order, and the view's own
            // dimension is added last, as the deepest level.
            if (query.Query.IsNesting())
            {
                var dimensions = query.Query.View.Levels.Select((level) => level.Name).ToList();
                dimensions.Add(query.Query.View.Dimension);

                // With two levels plus the view dimension, the levels are 1, 2 and 3.
                for (var index = 0; index < dimensions.Count; index++)
                {
                    var dimension = dimensions[index];
                    AddDimensionPropertiesToDescriptionList(query.DatabaseMetadata, columns, query.Query.View.PropertyLists, dimension, index + 1);
                }
            }
            else
            {
                // Without nesting only the view dimension is described, always as level 1.
                AddDimensionPropertiesToDescriptionList(query.DatabaseMetadata, columns, query.Query.View.PropertyLists, query.Query.View.Dimension, 1);
            }

            return columns;
        }

        /// <summary>
        /// Adds one column per selectable property, where a property a higher level already shows
        /// is placed right after that column instead of at the end.
        /// </summary>
        private static void AddDimensionPropertiesToDescriptionList(DatabaseMetadata databaseMetadata, List<ColumnDescription> columns, List<PropertyList> queryProperties, string dimensionName, int level)
        {
            var selectableProperties = GetPropertyNamesInOrderForDimension(databaseMetadata, queryProperties, dimensionName);

            foreach (var propertyName in selectableProperties)
            {
                var propertyColumn = ColumnDescription.ForProperty(propertyName, new PropertyColumnDescription
                {
                    Dimension = dimensionName,
                    Level = level
                });

                // Level 1 always appends; only deeper levels look for an existing column of the
                // same name.
                if (level > 1)
                {

                    //Find the index where an above level has this column
                    //(we do this because properties for level 1 might not be selected in the query,
                    // but if there is another level then it might be GROUP BY'ed on)
                    var indexOfExistingProperty = columns.FindLastIndex(columnDescription => columnDescription.Name == propertyName);

                    // If there is an above level containing the column then insert the current property after it,
                    // otherwise just add it to the end of the list.
                    if (indexOfExistingProperty != -1)
                    {

                        // FindLastIndex returns the last column with that name, so a third-level
                        // duplicate goes after any level 2 copy already inserted.
                        columns.Insert(indexOfExistingProperty + 1,
                            propertyColumn);

                        continue;
                    }
                }

                columns.Add(propertyColumn);
            }
        }

        /// <summary>
        /// Returns the properties both the metadata and the query know for the dimension, in
        /// metadata order.
        /// </summary>
        private static List<string> GetPropertyNamesInOrderForDimension(DatabaseMetadata databaseMetadata, List<PropertyList> queryProperties, string dimensionName)
        {
            var metadataDimension = databaseMetadata
                .Dimensions
                .SingleOrDefault(dimension => dimension.Name == dimensionName);

            // SingleOrDefault throws if more than one dimension or property list shares the name.
            var propertyList = queryProperties.SingleOrDefault(list => list.Dimension == dimensionName);

            if (propertyList == null || metadataDimension == null)
            {
                throw new DimensionNotFoundException(dimensionName);
            }

            var metadataPropertyNames = metadataDimension.Properties.Select(property => property.Title).ToList();
            // A code property is compared under the fixed name "Code" instead of its own name.
            var queryPropertyNames = propertyList.Properties.Select(property => property.Code ? "Code" : property.Name).ToList();

            // Intersect keeps the metadata order and drops duplicates, so query order has no
            // effect on the column order.
            return metadataPropertyNames.Intersect(queryPropertyNames).ToList();
        }
    }
}
