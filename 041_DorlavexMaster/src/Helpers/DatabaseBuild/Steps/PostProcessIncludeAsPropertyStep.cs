/*
 * For each parent dimension, copies the values of properties based on another dimension's property
 * into the parent's entity table. It does this with one UPDATE per property, joined on the child
 * table's LinkField. The step counts the UPDATEs it runs. Its summary reports that count, or that
 * no processing was needed.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using System;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal class PostProcessIncludeAsPropertyStep(IDatabaseBuilder databaseBuilder, IBuildLogger? logs = null, Action? checkAndThrowToCancel = null) : AbstractBuildStep(databaseBuilder, logs, checkAndThrowToCancel)
    {
        protected override void ExecuteStepImplementation()
        {
            // This counts executed property UPDATEs, not dimensions.
            var dimensionsProcessed = 0;
            Models.Project.Dimension dimension = null;
            Models.Project.Property processingProperty = null;

            try
            {
                var databaseBuilder = DatabaseBuilder;

                // Find parent dimensions and sort out inclusions
                foreach (var parentDimension in databaseBuilder.Project.Dimensions.Where(d => d.IsParent))
                {
                    var childProperties = parentDimension.Properties.Where(p => p.BasedOnProperty != null);
                    foreach (var childProperty in childProperties)
                    {
                        // These are set before the SQL runs, so the catch can name the property
                        // and dimension that failed.
                        dimension = parentDimension;
                        processingProperty = childProperty;
                        // Before the update, the parent's column holds the child's LinkField
                        // value. Rows whose value matches a child LinkField then have that value
                        // replaced by the child's category column value. TABLOCK takes a
                        // table-level lock for the update.
                        var sql = $@"UPDATE {DatabaseBuilder.QuotedBuildDatabaseName}..{parentDimension.QuotedEntityTableName} WITH (TABLOCK)
                                    SET {childProperty.QuotedCategoryColumnName} = child.{childProperty.BasedOnProperty.Property.QuotedCategoryColumnName}
                                    FROM {DatabaseBuilder.QuotedBuildDatabaseName}..{childProperty.BasedOnProperty.Dimension.QuotedEntityTableName} as child
                                    WHERE {childProperty.QuotedCategoryColumnName} = child.[LinkField];";

                        // Unlike the plain calls in other steps, this call passes the builder's
                        // cancellation token and its command timeout.
                        databaseBuilder.BuildDbConnection.ExecuteSqlCommand(sql, this.DatabaseBuilder.GetCancellationToken(), DatabaseBuilder.SqlCommandTimeoutTimeSpan);
                        dimensionsProcessed++;
                    }
                }
            }
            catch (Exception ex)
            {
                this.StepSummaryLog = new LogEntry("ERROR", $"Error processing the inclusion of property '{processingProperty.Title}' into '{dimension.Title}'.", dimension.Title, null, ex);
                throw;
            }

            // The doubled braces in the interpolated string produce a literal {0} in the message.
            this.StepSummaryLog = new LogEntry("INFO", "Dimension", dimensionsProcessed > 0
                ? $"{{0}} taken to process {dimensionsProcessed} Property inclusions"
                : "No post processing required for property inclusions.");
        }
    }
}
