/*
 * Turns the properties requested for one dimension into PropertyColumn entries. Each property is
 * looked up in metadata by dimension name and property name to get its ID, data type and format.
 * The list is created only when the first property is seen, so an empty Properties list returns
 * null rather than an empty list.
 */
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;
using QueryXml = Dorlavex.QueryModels.QueryXml;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure
{
    class ConstructPropertyColumns
    {
        internal List<PropertyColumn> Handle(ConstructPropertyColumnsCommand command)
        {
            List<PropertyColumn> propertyColumns = null;
            var dimensionID = command.Dimension.ID;


            foreach (QueryXml.Property modelProperty in command.Properties)
            {
                if (propertyColumns == null)
                    propertyColumns = new List<PropertyColumn>();

                Property propertyMetadata = command.Metadata.GetProperty(command.Dimension.Name, modelProperty.Name);
                bool isNumeric = propertyMetadata.Type == Property.DataType.Number;
                // Date and DateTime both count as dates; any other non-Number type is neither
                // numeric nor a date.
                bool isDate = propertyMetadata.Type == Property.DataType.Date || propertyMetadata.Type == Property.DataType.DateTime;

                // A null format in metadata is stored as an empty string.
                propertyColumns.Add(new PropertyColumn()
                {
                    DimensionID = dimensionID,
                    PropertyID = propertyMetadata.ID,
                    Title = modelProperty.Name,
                    SqlName = modelProperty.Name, // For property columns on dimensions the title and SQL names are the same
                    IsCode = modelProperty.Code,
                    IsDate = isDate,
                    IsNumeric = isNumeric,
                    Format = propertyMetadata.Format ?? string.Empty
                });
            }

            return propertyColumns;
        }
    }
}
