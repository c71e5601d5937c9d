/*
 * Looks up dimensions by title, ignoring case through ToLowerInvariant, and finds column positions
 * in sync items. GetDimension uses Single, so it throws on zero or several matches.
 * DoesDimensionExist uses Any and does not throw.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    internal static class FinanceStatementsUtilities
    {
        public static bool DoesDimensionExist(string dimensionName, Project project)
        {
            return project.Dimensions.Any(GetDimensionNameEqualityFunc(dimensionName));
        }

        /// <summary>
        /// Returns -1 when the column is absent. The match is case-sensitive, so "accountid" does
        /// not find "AccountId".
        /// </summary>
        public static int FindColumnPostionInSyncItem(string columnName, Contexts.Item.IItemContext itemContext, string syncItemSource, string syncItemName)
        {
            var syncItem = itemContext.GetBySourceNameAndItemName(syncItemSource, syncItemName);
            var cols = itemContext.GetSQLColumns(syncItem.ID);

            return cols.ToList().IndexOf(columnName);
        }

        public static Dimension GetAccountDimension(Project project)
        {
            return GetDimension("Account", project.Dimensions);
        }

        /// <summary>
        /// Example: if Account already holds 2 data items, the new position is 3.
        /// </summary>
        public static int GetNewAccountDataItemPostion(Project project)
        {
            return GetAccountDimension(project).DataItems.Count + 1;
        }

        public static int GetTheDimensionID(string dimensionName, Project project)
        {
            return GetTheDimensionID(dimensionName, project.Dimensions);
        }

        public static int GetTheDimensionID(string dimensionName, IEnumerable<Dimension> dimensions)
        {
            return GetDimension(dimensionName, dimensions).ID;
        }

        public static Dimension GetDimension(string dimensionName, IEnumerable<Dimension> dimensions)
        {
            return dimensions.Single(GetDimensionNameEqualityFunc(dimensionName));
        }

        private static System.Func<Dimension, bool> GetDimensionNameEqualityFunc(string dimensionName)
        {
            // Compares Title, not Name. A null Title or a null dimensionName throws.
            return delegate(Dimension dimension) { return dimension.Title.ToLowerInvariant() == dimensionName.ToLowerInvariant(); };
        }
    }
}
