/*
 * Creates the entity table for one dimension. The caller sets the dimension with SetDimension and
 * then executes the step. The table gets an identity ID, a LinkField, one column per property and
 * one group column per child dimension, and a placeholder row is inserted. The dimension stays set
 * on the instance until SetDimension is called again.
 */
using Dorlavex.Master.Extensions;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Constants.ETL;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Shared.Extensions;


namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal class CreateDimensionTableStep : AbstractBuildStep, ICreateDimensionTableStep
    {
        private IDimension? Dimension { get; set; }

        public CreateDimensionTableStep(
            IDatabaseBuilder databaseBuilder,
            IBuildLogger? logs = null,
            Action? checkAndThrowToCancel = null
        ) : base(databaseBuilder, logs, checkAndThrowToCancel) { }

        /// <summary>
        /// Returns this same instance so Execute can be chained. DimensionsStep reuses one instance
        /// for every dimension by calling this before each run.
        /// </summary>
        public ICreateDimensionTableStep SetDimension(IDimension dimension)
        {
            Dimension = dimension;
            return this;
        }

        protected override void ExecuteStepImplementation()
        {
            if (Dimension == null)
                throw new ArgumentNullException(nameof(Dimension), "Dimension not set. Call SetDimension before calling Execute.");

            var columns = new List<string>();
            // Property columns follow Position order, named Cat_ plus the property's BuildID and
            // typed from its property type.
            foreach (Property prop in Dimension.Properties.OrderBy(p => p.Position))
                columns.Add($@"[Cat_{prop.BuildID}] {prop.PropType.SqlType()}");

            // Children are the project's dimensions whose ParentID equals this dimension's ID;
            // each child gets an int Grp_ column defaulting to 0.
            foreach (Dimension child in DatabaseBuilder.Project.Dimensions.Where(d => d.ParentID == Dimension.ID))
                columns.Add($@"[Grp_{child.BuildID}] int default(0)");

            var query = $@"create table [Entity_{Dimension.BuildID}] ([ID] int identity(0,1) primary key not null, [LinkField] nvarchar(255) not null, {String.Join(", ", columns)}) with (data_compression = {DatabaseBuilder.DatabaseFeatures.DataCompressionTypeAncillaryTables.ToStringLower()})";
            DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(query);

            // The identity starts at 0, so this first row, with LinkField '###', gets ID 0. That
            // is the same value the Grp_ columns here and the quanta table's Branch_ columns
            // default to.
            var unlinkedQuery = $@"insert into [Entity_{Dimension.BuildID}] (LinkField) values ('###');";
            DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(unlinkedQuery);
        }
    }
}
