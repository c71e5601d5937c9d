/*
 * Models one budget as read from a budgeting stream: identifiers, name, dimension and measure
 * mappings, period type, and balance and statistical flags. FromStream builds it from the stream's
 * single data item and can fill missing dimension and measure names or global IDs from a project.
 * AsDataColumns turns it into a column layout of three fixed columns followed by dimension and
 * measure columns. ID and UserAccessibilityDetails are the only properties with setters, left for
 * callers to fill after construction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Shared.Exceptions;

namespace Dorlavex.Master.BFP.Models
{
    public class Budget
    {
        public Budget(
            int? id,
            int databaseID,
            Guid databaseGlobalId,
            int? itemID,
            string name,
            List<BudgetDimension> dimensions,
            List<BudgetMeasure> measures,
            BudgetPeriodType? periodType,
            string customPeriodTypeName,
            bool isBalance,
            bool isStatistical)
        {
            ID = id;
            DatabaseID = databaseID;
            DatabaseGlobalId = databaseGlobalId;
            ItemID = itemID;
            Name = name;
            Dimensions = dimensions;
            Measures = measures;
            PeriodType = periodType;
            CustomPeriodTypeName = customPeriodTypeName;
            IsBalance = isBalance;
            IsStatistical = isStatistical;
        }

        public string CustomPeriodTypeName { get; }
        public int DatabaseID { get; }
        public Guid DatabaseGlobalId { get; }
        public List<BudgetDimension> Dimensions { get; }
        public int? ID { get; set; }
        public bool IsBalance { get; }
        public bool IsStatistical { get; }
        public int? ItemID { get; }
        public List<BudgetMeasure> Measures { get; }
        public string Name { get; }
        public BudgetPeriodType? PeriodType { get; }
        public UserAccessibilityDetails UserAccessibilityDetails { get; set; }
        /// <summary>
        /// Interpolation turns a null ID or PeriodType into empty text, so ID 12 with no period
        /// type gives "12_".
        /// </summary>
        internal string ItemName => $"{ID}_{PeriodType}";
        /// <summary>
        /// For DatabaseID 3 this is "BFP_BudgetSource_3".
        /// </summary>
        internal string SourceName => $"BFP_BudgetSource_{DatabaseID}";

        internal static Budget FromStream(Dorlavex.Master.Models.Project.Stream stream, int databaseID, Guid databaseGlobalId, Dorlavex.Master.Models.Project.Project project = null)
        {
            var dimensions = new List<BudgetDimension>();
            var measures = new List<BudgetMeasure>();

            // Streams without budgeting metadata are rejected before any mapping is read.
            if (stream.BfpMetadata == null)
            {
                throw new NotValidException("Stream", "Stream", "Stream '" + stream.Name + "' is not a Budgeting and Forecasting stream");
            }

            // Single throws if the stream has zero or several data items; the one item's id
            // becomes ItemID.
            var mainDataItem = stream.DataItems.Single();
            var itemID = mainDataItem.id;

            // Transformed columns are skipped; mapping types are compared case-sensitively, so any
            // type other than exactly "Dimension" or "Measure" is ignored.
            foreach (var mapping in mainDataItem.mappings.Where(mapping => !mapping.IsTransformedColumn))
            {
                if (mapping.Type == "Dimension")
                {
                    dimensions.Add(new BudgetDimension { Name = mapping.Name, GlobalId = mapping.GlobalId });
                }

                if (mapping.Type == "Measure")
                {
                    measures.Add(new BudgetMeasure { Name = mapping.Name, GlobalId = mapping.GlobalId });
                }
            }

            var budget = new Budget(
                stream.ID,
                databaseID,
                databaseGlobalId,
                itemID,
                stream.Name,
                dimensions,
                measures,
                stream.BfpMetadata.PeriodType,
                stream.BfpMetadata.CustomPeriodTypeName,
                stream.IsBalance,
                stream.IsStatistical);

            // Without a project, names and global IDs stay exactly as the mappings gave them.
            if (project != null)
            {
                budget.PopulateMissingGlobalIdsAndNames(project);
            }

            return budget;
        }

        /// <summary>
        /// Each missing global ID is looked up by exact name, and each missing name by global ID,
        /// in the project's dimensions or measures. A value is filled only when exactly one
        /// candidate matches, so zero or duplicate matches leave it null, and entries with both
        /// values set are untouched.
        /// </summary>
        public void PopulateMissingGlobalIdsAndNames(Dorlavex.Master.Models.Project.Project project)
        {
            foreach (var dimension in Dimensions)
            {
                if (dimension.GlobalId == null)
                {
                    var possibleDim = project.Dimensions.Where(dim => dim.Name == dimension.Name);
                    if (possibleDim.Count() == 1)
                    {
                        dimension.GlobalId = possibleDim.Single().GlobalID;
                    }
                }
                if (dimension.Name == null)
                {
                    var possibleDim = project.Dimensions.Where(dim => dim.GlobalID == dimension.GlobalId);
                    if (possibleDim.Count() == 1)
                    {
                        dimension.Name = possibleDim.Single().Name;
                    }
                }
            }

            foreach (var measure in Measures)
            {
                if (measure.GlobalId == null)
                {
                    var possibleMeasure = project.Measures.Where(dim => dim.Name == measure.Name);
                    if (possibleMeasure.Count() == 1)
                    {
                        measure.GlobalId = possibleMeasure.Single().GlobalID;
                    }
                }

                if (measure.Name == null)
                {
                    var possibleMeasure = project.Measures.Where(dim => dim.GlobalID == measure.GlobalId);
                    if (possibleMeasure.Count() == 1)
                    {
                        measure.Name = possibleMeasure.Single().Name;
                    }
                }
            }
        }

        /// <summary>
        /// Column order is fixed: correlation ID, period start, period end, then one string column
        /// per dimension and one decimal column per measure in list order; two dimensions and one
        /// measure give six columns.
        /// </summary>
        internal IEnumerable<DataColumn> AsDataColumns()
        {
            return SyncItemColumns.CreateDefault().Concat(Dimensions.Select(d => new DataColumn(d.Name, SyncItemColumns.DIMENSION_TYPE))).Concat(Measures.Select(m => new DataColumn(m.Name, SyncItemColumns.MEASURE_TYPE))).ToList();
        }
    }
}
