/*
 * Builds one conversion description per column a data item exposes, from the item's mappings and
 * filters and the project's property definitions. Generate walks the data source's intrinsic SQL
 * columns first, then the data item's transformed columns, and sends each to a per-kind builder.
 * Each builder finds mappings whose Name matches the column case-insensitively and resolves the
 * linked Property from a dimension containing the data item, or else from project-level
 * properties. From these it picks a target spec and conversion type. A column with no usable
 * mapping gets an Undefined conversion with NullSpecs.
 */
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild.DataItem;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Sync.Server.ItemData;
using Shared.Extensions;
using SqlDataType = Dorlavex.Database.Metadata.Property.DataType;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public class ColumnConversionGenerator
    {
        /// <summary>
        /// Project supplies the dimension and property definitions used to resolve mapping links;
        /// the delegate is handed unchanged to every Conversion created here.
        /// </summary>
        public ColumnConversionGenerator(Project project, Func<string, string> replaceDatabaseNames)
        {
            Project = project;
            ReplaceDatabaseNames = replaceDatabaseNames;
        }

        private Project Project { get; }
        private Func<string, string> ReplaceDatabaseNames { get; }

        /// <summary>
        /// The result lists intrinsic columns in data-source order, then qualifying transformed
        /// columns. Every intrinsic column yields exactly one entry, but a transformed column is
        /// skipped entirely unless it has a transform mapping for its id or a filter on its title.
        /// </summary>
        public List<Conversion> Generate(DataItems dataItem, ISyncItemDataSource dataSource)
        {
            List<Conversion> conversions = new List<Conversion>();

            foreach (Column c in dataSource.IntrinsicColumns)
            {
                // Reduces the raw SQL type name to a coarse category so it can be compared with a
                // property's PropType; unrecognised names become Text.
                SqlDataType columnType = new SqlDataTypeNormalizer()
                    .Normalise(c.SqlDataType);
                Conversion conversion = CreateConversionForSQLColumn(dataItem, c.Name, columnType);
                conversions.Add(conversion);
            }

            foreach (TransformedColumn transColumn in dataItem.transformedColumns)
            {
                bool tranformFound = dataItem.TransformContainsMapping(transColumn.id);
                // Filter matching uses ordinal ==, so it is case-sensitive, unlike the
                // case-insensitive mapping lookup done later.
                bool filterFound = dataItem.filters.Any(f => f.property == transColumn.title);
                if (tranformFound || filterFound)
                {
                    Conversion conversion = CreateConversionForTransformColumn(dataItem, transColumn);
                    conversions.Add(conversion);
                }
            }

            return conversions;
        }

        /// <summary>
        /// Every matching mapping may overwrite conversion, so the last mapping that produces one
        /// wins. The fourth Conversion argument is true only when the column's normalised type
        /// differs from the target type, except in the Property branch, which already requires a
        /// difference.
        /// </summary>
        private Conversion CreateConversionForSQLColumn(DataItems dataItem, string columnName, SqlDataType columnType)
        {
            Conversion conversion = null;
            foreach (Mapping mapping in dataItem.mappings.Where(x => x.Name.Equals(columnName, StringComparison.InvariantCultureIgnoreCase)))
            {
                // If any dimension contains this data item, the property is looked up only among
                // the first such dimension's properties; otherwise project-level properties are
                // searched. Either way a LinkID with no match leaves property null.
                IEnumerable<Dimension> dimensionProperty = Project.Dimensions.Where(x => x.DataItems.Contains(dataItem));
                Property property;
                if (dimensionProperty.Any())
                {
                    property = Project.Dimensions.FirstOrDefault(x => x.ID == dimensionProperty.FirstOrDefault().ID).Properties.FirstOrDefault(x =>
                        x.ID == mapping.LinkID
                    );
                }
                else
                {
                    property = Project.Properties.FirstOrDefault(x =>
                        x.ID == mapping.LinkID
                    );
                }

                // A Property mapping yields a conversion only when the column type differs from
                // the property type. For example, a varchar column (Text) linked to a Number
                // property gets NumberTargetSpecs. Text, Description and DateTime targets match no
                // case, so any earlier conversion is kept.
                if (mapping.Type == "Property" && property != null && columnType != property.PropType)
                {
                    // Dont forget to cast i.e. text -> number so we explicitly do it if possible
                    switch (property.PropType)
                    {
                        case SqlDataType.Number:
                            conversion = new Conversion(new NumberTargetSpecs(columnName), Conversion.ConversionType.Property, ReplaceDatabaseNames, true);
                            break;
                        case SqlDataType.Date:
                            conversion = new Conversion(new DateTargetSpecs(columnName, property.DateFormatCode), Conversion.ConversionType.Property, ReplaceDatabaseNames, true);
                            break;
                        case SqlDataType.Boolean:
                            conversion = new Conversion(new BooleanTargetSpecs(columnName), Conversion.ConversionType.Property, ReplaceDatabaseNames, true);
                            break;
                    }
                }

                if (mapping.Type == "Measure")
                {
                    // A Measure always targets Number; an "int" column passes false, while an
                    // "nvarchar" column passes true.
                    conversion = new Conversion(new NumberTargetSpecs(columnName), Conversion.ConversionType.Measure, ReplaceDatabaseNames, columnType != SqlDataType.Number);
                }
                else if (mapping.Type == "DateField")
                {
                    // A null DateFormatCode on the mapping falls back to 103. A "datetime" column
                    // normalises to DateTime, not Date, so it also passes true here.
                    Specs specs = new DateTargetSpecs(columnName, mapping.DateFormatCode ?? 103);
                    conversion = new Conversion(specs, Conversion.ConversionType.Date, ReplaceDatabaseNames, columnType != SqlDataType.Date);
                }
            }

            if (conversion == null)
            {
                conversion = new Conversion(new NullSpecs(columnName), Conversion.ConversionType.Undefined, ReplaceDatabaseNames, false);
            }

            return conversion;
        }
        /// <summary>
        /// Works like the SQL-column builder, but a transformed column has no known SQL type.
        /// Property mappings therefore convert without a type comparison, Text, Description and
        /// Dimension targets get TextTargetSpecs, and every mapped conversion passes true.
        /// </summary>
        private Conversion CreateConversionForTransformColumn(DataItems dataItem, TransformedColumn transColumn)
        {
            Conversion conversion = null;
            foreach (Mapping mapping in dataItem.mappings.Where(x => x.Name.Equals(transColumn.title, StringComparison.InvariantCultureIgnoreCase)))
            {
                IEnumerable<Dimension> dimensionProperty = Project.Dimensions.Where(x => x.DataItems.Contains(dataItem));
                Property property;
                if (dimensionProperty.Any())
                {
                    // The null-conditional keeps a missing dimension from throwing; property
                    // becomes null and the Property branch is skipped.
                    property = Project.Dimensions.FirstOrDefault(x => x.ID == dimensionProperty.FirstOrDefault().ID)?.Properties
                        .FirstOrDefault(x => x.ID == mapping.LinkID);
                }
                else
                {
                    property = Project.Properties.FirstOrDefault(x =>
                        x.ID == mapping.LinkID
                    );
                }

                if (mapping.Type == "Property" && property != null)
                {
                    // Dont forget to cast i.e. text -> number so we explicitly do it if possible
                    switch (property.PropType)
                    {
                        case SqlDataType.Number:
                            conversion = new Conversion(new NumberTargetSpecs(transColumn), Conversion.ConversionType.Property, ReplaceDatabaseNames, true);
                            break;
                        case SqlDataType.Date:
                            conversion = new Conversion(new DateTargetSpecs(transColumn, property.DateFormatCode), Conversion.ConversionType.Property, ReplaceDatabaseNames, true);
                            break;
                        case SqlDataType.Boolean:
                            conversion = new Conversion(new BooleanTargetSpecs(transColumn), Conversion.ConversionType.Property, ReplaceDatabaseNames, true);
                            break;
                        case SqlDataType.Text:
                        case SqlDataType.Description:
                            conversion = new Conversion(new TextTargetSpecs(transColumn), Conversion.ConversionType.Property, ReplaceDatabaseNames, true);
                            break;
                    }
                }

                if (mapping.Type == "Measure")
                {
                    conversion = new Conversion(new NumberTargetSpecs(transColumn), Conversion.ConversionType.Measure, ReplaceDatabaseNames, true);
                }
                else if (mapping.Type == "DateField")
                {
                    conversion = new Conversion(new DateTargetSpecs(transColumn, mapping.DateFormatCode ?? 103), Conversion.ConversionType.Date, ReplaceDatabaseNames, true);
                }
                else if (mapping.Type == "Dimension")
                {
                    conversion = new Conversion(new TextTargetSpecs(transColumn), 
                        Conversion.ConversionType.Dimension,
                        ReplaceDatabaseNames,
                        true);
                }
            }


            // Filters are consulted only when no mapping produced a conversion. The first filter
            // on the title chooses the spec from its dataType string: Date and DateTime both use
            // format 103, and unrecognised types fall to text.
            if (conversion == null)
            {
                var filter = dataItem.filters.FirstOrDefault(f => f.property == transColumn.title);
                if (filter != null)
                {
                    ISpecs spec = null;
                    switch (filter.dataType)
                    {
                        case "Date":
                        case "DateTime":
                            spec = new DateTargetSpecs(transColumn, 103);
                            break;
                        case "Number":
                            spec = new NumberTargetSpecs(transColumn);
                            break;
                        case "Boolean":
                            spec = new BooleanTargetSpecs(transColumn);
                            break;
                        case "Text":
                        default:
                            spec = new TextTargetSpecs(transColumn);
                            break;
                    }
                    conversion = new Conversion(spec, Conversion.ConversionType.Filter, ReplaceDatabaseNames, true);
                }
            }
            // Reached when Generate admitted the column through TransformContainsMapping, but no
            // mapping Name equals the title and no filter matches it.
            if (conversion == null)
            {
                conversion = new Conversion(new NullSpecs(transColumn), Conversion.ConversionType.Undefined, ReplaceDatabaseNames, false);
            }

            return conversion;
        }
    }
}
