/*
 * Checks that a sync table has the four-column shape a custom period import expects: name as text,
 * start and end as dates, and year as an integer, in that order. Validate clears any earlier
 * state, reads only the table's column schema through the given connection, and throws
 * ValidationException when any check fails. TryValidate wraps it so callers can read
 * ValidationResults instead.
 */
using Dorlavex.Models.Sync;
using Dorlavex.MultiLingual.LanguageResources;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Linq;

namespace Dorlavex.Models.Validators
{
    public class CustomPeriodSyncItemValidator : Validator
    {
        private Models.Sync.Item Item { get; set; }
        private SqlConnection SyncDbConnection { get; set; }

        public CustomPeriodSyncItemValidator(Models.Sync.Item item, SqlConnection syncDbConnection)
        {
            this.Item = item;
            this.SyncDbConnection = syncDbConnection;
        }

        /// <summary>
        /// The report is built whether or not validation passed, so a valid item yields a report
        /// with an empty message set. The HashSet drops duplicate message texts.
        /// </summary>
        public override ValidationReport GetSerializableValidationReport()
        {
            return new ValidationReport
            {
                Messages = new HashSet<string>(this.ValidationResults.Select(r => r.ErrorMessage).ToList())
            };
        }

        /// <summary>
        /// The ValidationException thrown for invalid input is swallowed, and any other failure is
        /// recorded as a result; callers read ValidationResults afterwards.
        /// </summary>
        public override void TryValidate()
        {
            try
            {
                this.Validate();
            }
            catch (ValidationException) { }
            catch (Exception ex)
            {
                this.ValidationResults.Add(new ValidationResult(ex.Message));
                // The flag is set here because the exception can arise before Validate sets it.
                // Without this, IsValid would return null instead of false after a failed query.
                Validated = true;
            }
        }

        public override void Validate()
        {
            // Clears results, attached validators and the flag, so calling Validate again rechecks
            // from scratch rather than adding to old results.
            this.Reset();
            this.ValidationResults.UnionWith(this.ValidateSyncItemStructure());
            Validated = true;
            if (!this.IsValid().Value)
            {
                throw new ValidationException(this);
            }
        }

        private HashSet<ValidationResult> ValidateSyncItemStructure()
        {
            var validationResults = new HashSet<ValidationResult>();
            // Top 0 returns no rows, only the schema of the listed public columns, which is all
            // the checks below read.
            var table = this.SyncDbConnection.DataTable($"select top 0 {Shared.Utilities.GetPublicColumnNames(SyncDbConnection, Item.TableName)} from [sync].{Item.EscapedTableName}");
            // The count check is reported alongside the per-position checks. For columns Name,
            // Start and End this adds a count message and a fourth-column message: two results.
            if (table.Columns.Count != 4)
            {
                validationResults.Add(new ValidationResult(Language.IncorrectNumberOfColumnsSupplied));
            }
            // Names are lowered before comparing, so "Name" or "NAME" also pass.
            if (table.Columns[0].ColumnName.ToLower() != "name" || !table.Columns[0].IsTypeText())
            {
                validationResults.Add(new ValidationResult(Language.FirstColumnShouldBeNamedNameAndBeOfTypeText));
            }
            // The count test runs first, so a short column list yields the message instead of an
            // index error.
            if (table.Columns.Count < 2
                || table.Columns[1].ColumnName.ToLower() != "start"
                || !table.Columns[1].IsTypeDate())
            {
                validationResults.Add(new ValidationResult(Language.SecondColumnShouldBeNamedStartAndBeOfTypeDateTime));
            }
            if (table.Columns.Count < 3 || table.Columns[2].ColumnName.ToLower() != "end" || !table.Columns[2].IsTypeDate())
            {
                validationResults.Add(new ValidationResult(Language.ThirdColumnShouldBeNamedEndAndBeOfTypeDateTime));
            }
            if (table.Columns.Count < 4 || table.Columns[3].ColumnName.ToLower() != "year" || !table.Columns[3].IsTypeInteger())
            {
                validationResults.Add(new ValidationResult(Language.FourthColumnShouldBeNamedYearAndBeOfTypeInteger));
            }
            return validationResults;
        }
    }
}
