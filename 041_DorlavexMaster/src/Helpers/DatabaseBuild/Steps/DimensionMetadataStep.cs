/*
 * Writes the project's dimensions and their properties into the build database's Branch and
 * CategoryType tables, with dimensions taken in Position order and each one's properties in
 * Position order right after it. Every insert returns the new row's identity, which is kept as
 * BuildID on the model and used by the following updates, by child dimensions and by the property
 * rows. On failure the step records an error log naming the dimension being processed and
 * rethrows.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal class DimensionMetadataStep : AbstractBuildStep
    {
        private static readonly string dimensionInsertSql =
            "insert into [Branch] ([GlobalID], [Name],[Format], [ExternalLink], [HideCode]) values (@globalId, @name, @format, '', @hideCode); select convert(int, @@identity);";

        private static readonly string dimensionUpdateSql =
            "update [Branch] set [ParentPillarID] = @parentID where [ID] = @id";

        private static readonly string dimensionLinksSql =
            "update [Branch] set [ExternalLink] = @links where [ID] = @id";

        private static readonly string
            propertySql =
                "insert into [CategoryType] ([GlobalID], [Name], [BranchID], [Format], [ExternalLink]) values (@globalId, @name, @dimensionID, @type, ''); select convert(int, @@identity);";

        public DimensionMetadataStep(
            IDatabaseBuilder databaseBuilder,
            IBuildLogger logs = null,
            Action checkAndThrowToCancel = null) : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        protected override void ExecuteStepImplementation()
        {
            // Declared outside the try so the catch can name the dimension; it stays null if the
            // failure comes before the first dimension.
            string dimensionName = null;
            try
            {
                foreach (var dimension in DatabaseBuilder.Project.Dimensions.OrderBy(x => x.Position))
                {
                    dimensionName = dimension.Title;

                    if (dimension.IsParent)
                    {
                        // Runs before the property loop below, so whatever it adds to Properties
                        // is inserted under this dimension.
                        dimension.AddPropertiesFromChildren();
                    }

                    dimension.BuildID = DatabaseBuilder.BuildDbConnection.Integer(dimensionInsertSql,
                        new SqlParameter("@globalId", (object)dimension.GlobalID ?? DBNull.Value),
                        new SqlParameter("@name", dimension.Title),
                        new SqlParameter("@format", dimension.Format),
                        new SqlParameter("@hideCode", dimension.HideCode));

                    // Parents get ParentPillarID -1; a child reads its parent's BuildID, which is
                    // the new row's ID only if the parent came earlier in Position order within
                    // this loop.
                    DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(dimensionUpdateSql,
                        new SqlParameter("@parentID", dimension.IsParent ? -1 : dimension.ParentDimension.BuildID),
                        new SqlParameter("@id", dimension.BuildID));

                    if (dimension.Links != null && dimension.Links.Count > 0)
                        DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(dimensionLinksSql,
                            new SqlParameter("@links", LinkXML.ToString(dimension.Links)),
                            new SqlParameter("@id", dimension.BuildID));

                    foreach (var property in dimension.Properties.OrderBy(x => x.Position))
                    {
                        // PropType goes into the Format column as an int, while the display format
                        // string goes into FormatStr afterwards.
                        property.BuildID = DatabaseBuilder.BuildDbConnection.Integer(propertySql,
                            new SqlParameter("@globalId", (object)property.GlobalID ?? DBNull.Value),
                            new SqlParameter("@name", property.Title),
                            new SqlParameter("@dimensionID", dimension.BuildID),
                            new SqlParameter("@type", Convert.ToInt32(property.PropType)));

                        var format = property.Format;
                        // A Number property with a blank format gets "#,##0.00"; a property of any
                        // other type with a blank or whitespace-only format skips the FormatStr
                        // update.
                        if (string.IsNullOrWhiteSpace(format) && property.PropType == Dorlavex.Database.Metadata.Property.DataType.Number)
                        {
                            format = "#,##0.00"; //Default build for money properties without a format
                        }

                        if (!string.IsNullOrWhiteSpace(format))
                        {
                            DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(
                                "update [CategoryType] set [FormatStr] = @format where [ID] = @id",
                                new SqlParameter("@format", format),
                                new SqlParameter("@id", property.BuildID));
                        }

                        if (property.Links != null && property.Links.Count > 0)
                        {
                            DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(
                                "update [CategoryType] set [ExternalLink] = @links where [ID] = @id",
                                new SqlParameter("@links", LinkXML.ToString(property.Links)),
                                new SqlParameter("@id", property.BuildID));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StepSummaryLog = new LogEntry("ERROR", "Error loading dimension metadata.", dimensionName, null, ex);
                throw;
            }
        }
    }
}
