/*
 * Inserts one [Functions] row per project measure, in Position order, and stores each new identity
 * on the measure as FunctionID. The source expression is the calculation for scalar measures and
 * the title otherwise. It is wrapped in parentheses unless the measure is pass-through. The title
 * of the measure being processed is kept so that a failure log can name it.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Shared.Sql.Connection;
using System;
using System.Data.SqlClient;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{

    internal class MeasureMetadataStep : AbstractBuildStep
    {
        #region Public Constructors

        public MeasureMetadataStep(IDatabaseBuilder databaseBuilder, IBuildLogger? logs = null, Action? checkAndThrowToCancel = null)
            : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        #endregion Public Constructors

        #region Private Fields

        /// <summary>
        /// The insert and the identity select run in one command, so a single round trip returns
        /// the new row's id as an int.
        /// </summary>
        private static readonly string insertIntoFunctionsSql = "insert into [Functions] ([GlobalID], Name, Source, FormatStr, SortOrder) values (@globalId, @name, @source, @format, @sortOrder); select convert(int, @@identity);";

        #endregion Private Fields

        #region Protected Methods

        protected override void ExecuteStepImplementation()
        {
            // This is declared outside the try so the catch can name the failing measure. It is
            // still null if the failure happens before the first measure.
            string measureName = null;

            try
            {
                var databaseBuilder = DatabaseBuilder;

                foreach (var measure in databaseBuilder.Project.Measures.OrderBy(x => x.Position))
                {
                    measureName = measure.Title;
                    // Example: a non-scalar, non-pass-through measure titled Sales gets the source
                    // "(Sales)". A scalar measure with the calculation a+b gets "(a+b)".
                    var expression = measure.IsScalar
                        ? measure.Calculation
                        : measure.Title;
                    // A null or empty format falls back to "#,##0.00". A null GlobalID is stored
                    // as a database null.
                    measure.FunctionID = databaseBuilder.BuildDbConnection.Integer(
                        insertIntoFunctionsSql,
                        new SqlParameter("@globalId", measure.GlobalID ?? (object)DBNull.Value), // MUST NOT BE @globalID for user functions where sql var is case sensitive!
                        new SqlParameter("@name", measure.Title),
                        new SqlParameter("@source", (measure.IsPassThrough ? expression : "(" + expression + ")")),
                        new SqlParameter("@format", string.IsNullOrEmpty(measure.Format) ? "#,##0.00" : measure.Format),
                        new SqlParameter("@sortOrder", measure.Position));
                }
            }
            catch (Exception ex)
            {
                this.StepSummaryLog = new LogEntry("ERROR", "Error loading measure metadata.", measureName, null, ex);
                throw;
            }
        }

        #endregion Protected Methods
    }
}
