/*
 * Reads dimensions from the Branch table through the shared loader base. Each dimension gets a
 * leading "Code" property, followed by the extra properties whose DimensionID matches its ID.
 * After all rows are mapped, a second query marks suppressed dimensions, and each dimension with a
 * positive parent ID gets its parent's name. The synonym map and the dimension property list come
 * from the caller and are only read here.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CSharpFunctionalExtensions;
using Shared.Logging;
using Shared.Sql.Connection;

namespace Dorlavex.Database.Metadata.Loader
{
    internal class DimensionMetadataLoader : MetadataLoader<Dimension>
    {
        /// <summary>
        /// Lists the IDs whose IsSuppressed flag is set; SetSuppressedDimensions runs it once per
        /// load.
        /// </summary>
        private static readonly string SetSuppressedDimensionsSql = "SELECT ID FROM Branch WHERE IsSuppressed = 1";
        private readonly IDictionary<string, string> _synonyms;
        private readonly List<DimensionProperty> _dimensionProperties;

        protected override string TableName => "Branch";
        protected override string ColumnNames
        {
            get
            {
                // Choose keeps only the present values, so GlobalID is left out of the select list
                // when the table lacks that column.
                IEnumerable<string> columns = new List<Maybe<string>>
                {
                    "ID",
                    GlobalIDColumnName,
                    "Name",
                    "ExternalLink",
                    "ParentPillarID",
                    "HideCode",
                    "Format"
                }.Choose();
                return string.Join(", ", columns);
            }
        }

        public DimensionMetadataLoader(IWrappedSqlConnection databaseConnection, IDictionary<string, string> synonyms, IEnumerable<DimensionProperty> dimensionProperties) : base(databaseConnection)
        {
            _synonyms = synonyms;
            _dimensionProperties = dimensionProperties.ToList();
        }

        protected override Dimension MapRowToModel(DataRow dataRow)
        {
            var dimension = new Dimension
            {
                ID = (int)dataRow["ID"],
                GlobalID = ParseGlobalID(dataRow),
                ParentID = (int)dataRow["ParentPillarID"],
                Name = (string)dataRow["Name"],
                Links = Links.FromXml((string)dataRow["ExternalLink"]),
                HideCode = (bool)dataRow["HideCode"],
                Type = Property.TypeFromFormat((int)dataRow["Format"])
            };

            // The Code property is added before the matched extra properties, so it always comes
            // first. Its title falls back to "Code" when the synonyms map has no such key.
            dimension.Properties.Add(new Property
            {
                Name = "Code",
                IsHidden = (bool)dataRow["HideCode"],
                Type = Property.TypeFromFormat((int)dataRow["Format"]),
                Title = _synonyms.ContainsKey("Code") ? _synonyms["Code"] : "Code",
                Links = Links.FromXml((string)dataRow["ExternalLink"]),
            });

            dimension.Properties.AddRange(
                _dimensionProperties
                    .Where(dp => dp.DimensionID == dimension.ID)
                    .Select(dp => dp.Property)
            );

            return dimension;
        }

        protected override void PostProcessMetadataCollection(List<Dimension> dimensions)
        {
            SetSuppressedDimensions(dimensions);

            foreach (var dimension in dimensions)
            {
                // Only dimensions without a parent name and with ParentID above zero are resolved.
                // For example, ParentID 3 takes the Name of the dimension with ID 3. Single throws
                // if no dimension, or more than one, has that ID.
                if (dimension.Parent == null && dimension.ParentID > 0)
                {
                    dimension.Parent = dimensions.Single(d => d.ID == dimension.ParentID).Name;
                }
            }
        }

        private void SetSuppressedDimensions(List<Dimension> dimensions)
        {
            // No failure action is passed, so if the query fails the IsSuppressed flags stay as
            // mapping left them.
            new FailSafeMetadataLoader<List<Dimension>, HashSet<int>>(
                dimensions,
                () => new HashSet<int>(DatabaseConnection.List<int>(SetSuppressedDimensionsSql)),
                (dimensionsToUpdate, suppressedDimensions) => dimensionsToUpdate.ForEach(dimension => dimension.IsSuppressed = suppressedDimensions.Contains(dimension.ID))
            ).TryLoadMetadataInformation();
        }
    }
}
