/*
 * Composite validation that runs its validations over a query in the order they were added.
 * CreateDefault builds the standard set: authorisation, dimension existence, default and chosen
 * statement checks, defined-period availability, statement details and custom column expressions.
 * A validation that throws stops those after it from running.
 */
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Dorlavex.Models.Master;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.QueryExecution.Validation
{
    /// <summary>
    /// Generic execution validation class, contains multitude of validations for a query.
    /// </summary>
    internal class ExecutionValidation : IValidation
    {
        /// <summary>
        /// Authorisation is added first, so a query the user may not view fails on access before
        /// any other check runs. SettingsJson is handed only to the authorisation check.
        /// </summary>
        public static ExecutionValidation CreateDefault(DatabaseMetadata databaseMetadata, UserDatabaseMetadata userDatabaseMetadata, IEnumerable<DefinedPeriod> availableDefinedPeriods, Dictionary<string, object> SettingsJson)
        {
            var executionValidation = new ExecutionValidation();

            executionValidation.Add(new QueryIsAuthorisedValidation(databaseMetadata, userDatabaseMetadata, SettingsJson));
            executionValidation.Add(new DimensionExistsValidation(databaseMetadata));
            executionValidation.Add(new LegacyFinanceQueryWithoutEnabledDefaultStatementValidation(userDatabaseMetadata));
            executionValidation.Add(new StatementExistsAndIsEnabledValidation(userDatabaseMetadata));
            executionValidation.Add(new DefinedPeriodIsAvailableValidation(availableDefinedPeriods));
            executionValidation.Add(new StatementHasDetailsValidation(userDatabaseMetadata));
            executionValidation.Add(new CustomColumnExpressionValidation());
            return executionValidation;
        }

        private IList<IValidation> Validations { get; } = new List<IValidation>();

        public void Add(IValidation validation)
        {
            Validations.Add(validation);
        }

        /// <summary>
        /// Validations run in insertion order, with no error collection, so only the first failure
        /// surfaces.
        /// </summary>
        public void ApplyTo(QueryXml queryXml)
        {
            foreach (IValidation validation in Validations)
            {
                validation.ApplyTo(queryXml);
            }
        }
    }
}
