/*
 * Validates new dimension names from a data table's columns or from rename requests, skipping any
 * name already in ExistingColumnNames. Each candidate is trimmed. It must then be non-empty, at
 * most 50 characters and free of '|', and must not match an existing database dimension, ignoring
 * case. The first failure throws NotValidException. When both sources are null, nothing is
 * checked.
 */
using Shared.Exceptions;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.Controllers.API.Databases
{
    public class ValidateExtraDimensionNames : Shared.CQS.ICommandHandler<ValidateExtraDimensionNamesCommand>
    {
        public void Handle(ValidateExtraDimensionNamesCommand command)
        {
            // Once either source is set, ExistingDatabaseDimensionNames and ExistingColumnNames
            // are read without null checks, so both must be supplied.
            if (command.DataTable != null || command.RenamedDimensions != null)
            {
                EnsureThatDimensionNamesDoNotClash(command);
            }
        }

        /// <summary>
        /// Checks run in order, so "a|b" reports the pipe error first. Length is measured after
        /// trimming, so an all-space name reports the empty error.
        /// </summary>
        private void EnsureThatDimensionNameIsValid(string dimensionName)
        {
            if (dimensionName.Contains("|"))
            {
                RaiseNotValidationException("Dimension name cannot contain '|' characters.");
            }
            if (dimensionName.Length > 50)
            {
                RaiseNotValidationException("Dimension name cannot be longer than 50 characters.");
            }
            if (dimensionName.Length == 0)
            {
                RaiseNotValidationException("Dimension name cannot be empty.");
            }
        }

        /// <summary>
        /// Candidates from both sources are pooled and checked one by one, stopping at the first
        /// invalid or clashing name.
        /// </summary>
        private void EnsureThatDimensionNamesDoNotClash(ValidateExtraDimensionNamesCommand command)
        {
            var dimensionsToCheckAgainst = GetDimensionsToCheckAgainst(command.ExistingDatabaseDimensionNames);

            var dimensionNamesToCheck = new List<string>();

            if (command.DataTable != null)
            {
                dimensionNamesToCheck.AddRange(GetDimensionNamesToCheckFromDataTable(command.DataTable, command.ExistingColumnNames));
            }

            if (command.RenamedDimensions != null)
            {
                dimensionNamesToCheck.AddRange(GetDimensionNamesToCheckFromDimensionRenames(command.RenamedDimensions, command.ExistingColumnNames));
            }

            foreach (var dimensionName in dimensionNamesToCheck)
            {
                // Example: " Region " is trimmed to "Region", lower-cased to "region" and matched
                // against an existing "REGION", so it raises "Dimension already exists".
                var trimmedDimensionName = dimensionName.Trim();
                EnsureThatDimensionNameIsValid(trimmedDimensionName);

                if (dimensionsToCheckAgainst.Contains(trimmedDimensionName.ToLowerInvariant()))
                {
                    RaiseNotValidationException("Dimension already exists");
                }
            }
        }

        /// <summary>
        /// Names found in existingColumnNames are left out, so only columns new to the data are
        /// validated.
        /// </summary>
        private IReadOnlyCollection<string> GetDimensionNamesToCheck(IEnumerable<string> columnNames, IReadOnlyCollection<string> existingColumnNames)
        {
            return columnNames
                .Where(columnName => !existingColumnNames.Contains(columnName))
                .ToList();
        }

        private IReadOnlyCollection<string> GetDimensionNamesToCheckFromDataTable(DataTable dataTable, IReadOnlyCollection<string> existingColumnNames)
        {
            var columnNames = new List<string>();
            var columns = dataTable.Columns;
            for (int i = 0; i < columns.Count; i++)
            {
                var columnName = columns[i].ColumnName;
                columnNames.Add(columnName);
            }
            return GetDimensionNamesToCheck(columnNames, existingColumnNames);
        }

        /// <summary>
        /// Only each rename's new name (ToValue) is validated; the old name is ignored.
        /// </summary>
        private IReadOnlyCollection<string> GetDimensionNamesToCheckFromDimensionRenames(IEnumerable<UpdateDimensionNameValues> renamedDimensions, IReadOnlyCollection<string> existingColumnNames)
        {
            return GetDimensionNamesToCheck(renamedDimensions.Select(renamedDimension => renamedDimension.ToValue), existingColumnNames);
        }

        /// <summary>
        /// Lower-cased with the invariant culture so the clash check ignores case.
        /// </summary>
        private ISet<string> GetDimensionsToCheckAgainst(IEnumerable<string> dimensionNames)
        {
            return new HashSet<string>(dimensionNames.Select(dimensionName => dimensionName.ToLowerInvariant()));
        }

        private void RaiseNotValidationException(string message)
        {
            throw new NotValidException("Dimension", "Dimension", message);
        }
    }
}
