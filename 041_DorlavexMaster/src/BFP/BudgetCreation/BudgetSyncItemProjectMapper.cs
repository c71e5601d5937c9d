/*
 * Attaches a synced budget item to a project. It builds a locked data item carrying the sync
 * item's ID, adds one mapping per budget dimension and measure and one for the period start date,
 * then appends the data item to the stream titled with the budget name. Each lookup uses Single,
 * so the project must hold exactly one date field, one stream with that title, and one dimension
 * or measure per budget name, and the columns must contain each name once. Otherwise an
 * InvalidOperationException stops the mapping partway.
 */
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.Models.Project;
using System.Linq;

namespace Dorlavex.Master.BFP.BudgetCreation
{
    public class BudgetSyncItemProjectMapper: IBudgetSyncItemProjectMapper
    {
        /// <summary>
        /// Source data type code given to every mapping made here, including the date mapping.
        /// </summary>
        private const int StringSourceDataType = 1;

        public void MapItem(Project project, IBudgetSyncItem budgetSyncItem, string budgetName)
        {
            DataItems projectDataItem = CreateProjectDataItem(budgetSyncItem);
            MapToProjectDimensions(project, budgetSyncItem, projectDataItem);
            MapToProjectMeasures(project, budgetSyncItem, projectDataItem);
            MapToProjectDateField(project, budgetSyncItem, projectDataItem);
            AddItemToBudgetStream(project, budgetName, projectDataItem);
        }

        private void AddItemToBudgetStream(Project project, string budgetName, DataItems projectDataItem)
        {
            // Single throws when no stream has the budget's name as its title, or when more than
            // one does.
            project.Streams.Single(s => s.Title == budgetName).DataItems.Add(projectDataItem);
        }

        private DataItems CreateProjectDataItem(IBudgetSyncItem budgetSyncItem)
        {
            // ItemID.Value throws if the sync item was neither created nor loaded with an ID, so
            // Create must run before MapItem.
            return new DataItems
            {
                id = budgetSyncItem.ItemID.Value,
                name = budgetSyncItem.ItemName,
                sourceName = budgetSyncItem.SourceName,
                transformedColumns = Enumerable.Empty<TransformedColumn>().ToList(),
                isLocked = true
            };
        }

        private void MapToProjectDateField(Project project, IBudgetSyncItem budgetSyncItem, DataItems projectDataItem)
        {
            var bfpDateField = project.DateFields.Single();
            // The budget's columns must include one named PeriodStartDate; its Ordinal tells where
            // the date values sit in the synced table.
            var budgetDateColumn = budgetSyncItem.DataColumns.Single(c => c.ColumnName == "PeriodStartDate");
            projectDataItem.mappings.Add(new Mapping
            {
                Column = budgetDateColumn.Ordinal,
                Name = budgetDateColumn.ColumnName,
                LinkID = bfpDateField.id,
                Type = "DateField",
                SourceDataType = StringSourceDataType,
                DateFormatCode = (int)BFPDateFormat.ISO8601
            });
        }

        private void MapToProjectDimensions(Project project, IBudgetSyncItem budgetSyncItem, DataItems projectDataItem)
        {
            foreach (var budgetDimension in budgetSyncItem.Budget.Dimensions)
            {
                // Budget names are matched to project titles; BudgetDimensionsValidation checks
                // the same names before the create handler reaches this mapping.
                var bfpDimension = project.Dimensions.Single(d => d.Title == budgetDimension.Name);
                var budgetDimensionColumn = budgetSyncItem.DataColumns.Single(c => c.ColumnName == budgetDimension.Name);
                var mapping = new Mapping
                {
                    Column = budgetDimensionColumn.Ordinal,
                    Name = budgetDimensionColumn.ColumnName,
                    GlobalId = bfpDimension.GlobalID,
                    LinkID = bfpDimension.ID,
                    Type = "Dimension",
                    SourceDataType = StringSourceDataType
                };
                projectDataItem.mappings.Add(mapping);
            }
        }

        private void MapToProjectMeasures(Project project, IBudgetSyncItem budgetSyncItem, DataItems projectDataItem)
        {
            foreach (var budgetMeasure in budgetSyncItem.Budget.Measures)
            {
                var bfpMeasure = project.Measures.Single(d => d.Title == budgetMeasure.Name);
                var budgetMeasureColumn = budgetSyncItem.DataColumns.Single(c => c.ColumnName == budgetMeasure.Name);
                var mapping = new Mapping
                {
                    Column = budgetMeasureColumn.Ordinal,
                    Name = budgetMeasureColumn.ColumnName,
                    GlobalId = bfpMeasure.GlobalID,
                    LinkID = bfpMeasure.ID,
                    Type = "Measure",
                    SourceDataType = StringSourceDataType
                };
                projectDataItem.mappings.Add(mapping);
            }
        }
    }
}
