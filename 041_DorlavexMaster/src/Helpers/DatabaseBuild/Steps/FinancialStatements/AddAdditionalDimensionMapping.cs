/*
 * Maps each source column except AccountId, Mapping and names starting with "~~" as a child
 * dimension of Account. For each kept column, the handler first checks that no project dimension
 * already has that name. It then creates the child and adds it to the project and to Account's
 * children. Next it adds a column mapping to the data item, logs it, and records it in
 * AdditionalDimensionsForCustomStatements under the statement name. After the loop, every
 * dimension other than Account and its direct children is shifted by the number of kept columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models.Project;
using Shared.CQS;
using Shared.Sql.Connection;
using System.Data.Common;
using System.Data.SqlClient;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'AddAdditionalDimensionsMapping' command handler is responsible for adding additonal dimension mappings for either:
    ///     - All additional columns from Sage100 (and any other additional dimensions that are columns in your table)
    ///     - Any additional dimensions supplied in your custom mapping table
    /// </para>
    /// </summary>
    internal class AddAdditionalDimensionMapping : ICommandHandler<AddMappingCommand>
    {
        public void Handle(AddMappingCommand command)
        {
            var colItem = command.ItemContext.GetBySourceNameAndItemName(command.SyncItemSource, command.SyncItemName);
            // Column names come back in source order, and that order decides each mapping's
            // ColumnIndex.
            var columns = command.ItemContext.GetSQLColumns(colItem.ID);

            AddAdditionalColumnsAsDimensions(command, columns);
        }

        private static void AddAdditionalColumnsAsDimensions(AddMappingCommand command, IEnumerable<string> columns)
        {
            var accountDimension = FinanceStatementsUtilities.GetAccountDimension(command.Project);

            // The query is deferred and runs when the loop enumerates it. The filter ignores case.
            var additionalColumnsToAdd = from c in columns
                                                 where ColumnDoesNotEqualAnyDisallowedColumnNames(c)
                                                 select c;

            // The count is taken before the loop. If the validator throws partway through, the
            // columns already handled stay added and inserted, but the shift is skipped.
            var countOfChildren = columns.Count(ColumnDoesNotEqualAnyDisallowedColumnNames);

            foreach (var columnToAdd in additionalColumnsToAdd)
            {
                // A case-insensitive name clash with an existing project dimension throws
                // NotValidException and stops the whole loop.
                new DimensionMappingColumnValidator().Handle(new DimensionMappingValidatorCommand { ColumnName = columnToAdd, Project = command.Project, Logger = command.Logger });

                AddItemAsAChildDimension(command, columnToAdd, accountDimension, columns);

                LogDimension(columnToAdd, command);

                // This inserts one row per kept column, using parameterised values.
                AddColumnToCustomDimensionTable(command, columnToAdd);
            }

            // Example: if two columns are kept, every dimension outside Account and its direct
            // children moves down by 2.
            IncrementOtherDimensionPositions(command.Project.Dimensions, countOfChildren, accountDimension);
        }

        private static void AddColumnToCustomDimensionTable(AddMappingCommand command, string columnToAdd)
        {
            command.BuildDatabaseConnection.ExecuteSqlCommand("insert into [AdditionalDimensionsForCustomStatements] (DimensionName, CustomStatementName) values (@dimensionName, @customStatementName)",
                                                              new SqlParameter("@dimensionName", columnToAdd),
                                                              new SqlParameter("@customStatementName", command.StatementName)
                                                             );
        }

        /// <summary>
        /// ColumnIndex is the position in the full column list, not the filtered one. For columns
        /// [AccountId, Mapping, Region], Region gets index 2.
        /// </summary>
        private static void AddItemAsAChildDimension(AddMappingCommand command, string column, Dimension parentDimension, IEnumerable<string> columns)
        {
            // The child is created with a null global ID.
            var child = new CreateChildDimension().Handle(new CreateChildDimensionQuery { DimensionName = column, DimensionGlobalId = null, ParentDimension = parentDimension, CurrentProjectDimensions = command.Project.Dimensions });

            new AddChildDimensionToProject().Handle(new AddChildDimensionToProjectCommand { ChildDimensionToAdd = child, ParentDimension = parentDimension, Project = command.Project });

            new AddChildDimensionMapping().Handle(new AddChildDimensionCommand
            {
                DataItem = command.dataItem,
                ColumnName = column,
                LinkID = child.ID,
                GlobalId = child.GlobalID,
                ColumnIndex = columns.ToList().IndexOf(column)
            });
        }

        /// <summary>
        /// Comparison is done in lower case. "ACCOUNTID", "mapping" and "~~Temp" are rejected,
        /// while "Region" is kept.
        /// </summary>
        private static bool ColumnDoesNotEqualAnyDisallowedColumnNames(string columnName)
        {
            var lowerCaseColumnName = columnName.ToLower();
            
            var doesNotEqualAccountId = !lowerCaseColumnName.Equals("AccountId".ToLower());
            
            var doesNotEqualMapping = !lowerCaseColumnName.Equals("Mapping".ToLower());

            var doesNotStartWithTildaTildha = !lowerCaseColumnName.StartsWith("~~");

            return doesNotEqualAccountId && doesNotEqualMapping && doesNotStartWithTildaTildha;
        }

        private static void IncrementOtherDimensionPositions(List<Dimension> dimensions, int countOfAddedDimensions, Dimension accountDimension)
        {
            // The ID of Account is found from its Title. It throws unless exactly one dimension
            // has that title.
            new ShiftPositionsForDimensions().Handle(new ShiftPositionsForDimensionsCommand { DimensionNameToExclude = accountDimension.Title, Dimensions = dimensions, ShiftBy = countOfAddedDimensions });
        }

        private static void LogDimension(string columnName, AddMappingCommand command)
        {
            new LogDimensionMapping().Handle(new LogDimensionMappingCommand { ColumnName = columnName, Logger = command.Logger });
        }
    }
}
