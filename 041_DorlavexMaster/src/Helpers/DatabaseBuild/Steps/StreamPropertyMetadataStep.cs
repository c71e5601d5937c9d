/*
 * Writes one [QuantaCategoryHeader] row per project property in Position order and stores each
 * row's identity in property.BuildID. The insert sets GlobalID, Name and Format; two optional
 * updates then fill FormatStr and ExternalLink on that same row, keyed by the new BuildID, so they
 * must follow the insert. Any failure records an ERROR naming the property and rethrows.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    [ExcludeFromCodeCoverage]
    internal class StreamPropertyMetadataStep : AbstractBuildStep
    {
        public StreamPropertyMetadataStep(
            IDatabaseBuilder databaseBuilder,
            IBuildLogger logs = null,
            Action checkAndThrowToCancel = null)
            : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        protected override void ExecuteStepImplementation()
        {
            var propertyTitleForErrorReporting = default(string);
            try {
                var properties = DatabaseBuilder.Project.Properties.OrderBy(p => p.Position);

                foreach (var property in properties)
                {
                    propertyTitleForErrorReporting = property.Title;

                    // The Format column receives property.PropType; the property's Format string
                    // goes to FormatStr in the update below.
                    property.BuildID = DatabaseBuilder.BuildDbConnection.Integer(insertIntoQuantaCategoryHeaderSql,
                        new SqlParameter("@globalId", property.GlobalID ?? (object)DBNull.Value),
                        new SqlParameter("@Name", property.Title),
                        new SqlParameter("@Format", property.PropType));

                    // Skipped for null, empty or whitespace-only formats, leaving FormatStr as the
                    // insert left it.
                    if (!string.IsNullOrWhiteSpace(property.Format))
                    {

                        DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand("update [QuantaCategoryHeader] set [FormatStr] = @format where [ID] = @id",
                            new SqlParameter("@format", property.Format),
                            new SqlParameter("@id", property.BuildID));
                    }

                    // Links are serialised with LinkXML.ToString only when the list exists and has
                    // at least one entry; otherwise ExternalLink is not touched.
                    if (property.Links != null && property.Links.Count > 0)
                    {

                        DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand("update [QuantaCategoryHeader] set [ExternalLink] = @links where [ID] = @id",
                            new SqlParameter("@links", LinkXML.ToString(property.Links)),
                            new SqlParameter("@id", property.BuildID));
                    }
                }
            }
            catch (Exception ex) {
                StepSummaryLog = new LogEntry("ERROR", "Error loading stream property metadata.", propertyTitleForErrorReporting, exception: ex);
                throw;
            }
        }

        private static readonly string insertIntoQuantaCategoryHeaderSql
            = "insert into [QuantaCategoryHeader] (GlobalID, Name, Format) values (@globalId, @Name, @Format); select convert(int, @@identity);";
    }
}
