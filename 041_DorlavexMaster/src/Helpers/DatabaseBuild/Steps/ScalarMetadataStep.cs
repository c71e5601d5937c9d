/*
 * Inserts one [Scalar] row per non-scalar measure and stores each new identity on the measure as
 * BuildID. If the project has no measures, it first adds a placeholder measure "Value" with ID 1.
 * It also gives every data item a mapping and a transformed column, both named after one random
 * number, that link to that measure. The transformed column's expression is the constant 1. The
 * project is changed in place, so later steps see the placeholder measure.
 */
using Dorlavex.Master.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;
using System;
using System.Data.SqlClient;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{

    internal class ScalarMetadataStep : AbstractBuildStep
    {
        #region Public Constructors

        public ScalarMetadataStep(IDatabaseBuilder databaseBuilder, IBuildLogger? logs = null, Action? checkAndThrowToCancel = null)
            : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        protected override void ExecuteStepImplementation()
        {
            var databaseBuilder = DatabaseBuilder;

            if (databaseBuilder.Project.Measures.Count == 0)
            {
                // Add the new measure at first so a new temporary measure isn't created each loop
                var randomSeed = new Random().Next(0, Int32.MaxValue);
                databaseBuilder.Project.Measures.Add(new Measure { ID = 1, IsScalar = false, Name = "Value", Position = 0, Title = "Value" });

                foreach (var item in databaseBuilder.Project.Streams.SelectMany(x => x.DataItems))
                {
                    // Type "Measure" with LinkID 1 points this mapping at the placeholder
                    // measure's ID 1.
                    item.mappings.Add(new Mapping
                    {
                        Column = 1,
                        IsLinkField = false,
                        IsTransformedColumn = true,
                        LinkID = 1,
                        Name = string.Format("tempValue_{0}", randomSeed),
                        GlobalId = Guid.Empty,
                        Type = "Measure",
                    });

                    item.transformedColumns.Add(new Models.Project.TransformedColumn
                    {
                        column = 0,
                        expression = "1",
                        id = 1,
                        name = string.Format("tempValue_{0}", randomSeed),
                        position = 0,
                        sourceItemID = item.id,
                        title = string.Format("tempValue_{0}", randomSeed),
                        type = MasterConstants.Designer.TransformType.Expression
                    });
                }
            }

            // This is declared outside the try so the catch can name the failing measure.
            string scalarName = null;

            try
            {
                // Scalar measures get no [Scalar] row and keep whatever BuildID they had.
                foreach (var measure in databaseBuilder.Project.Measures.Where(x => !x.IsScalar))
                {
                    scalarName = measure.Title;

                    measure.BuildID = databaseBuilder.BuildDbConnection.Integer("insert into [Scalar] (Name) values (@name); select convert(int, @@identity);", new SqlParameter("@name", measure.Title));
                }
            }
            catch (Exception ex)
            {
                this.StepSummaryLog = new LogEntry("ERROR", "Error loading scalar metadata.", scalarName, null, ex);
                throw;
            }
        }

        #endregion Protected Methods
    }
}
