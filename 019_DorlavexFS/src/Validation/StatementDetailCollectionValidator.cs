/*
 * Validates a whole set of statement details. At least one row must be a group, the rows'
 * dependencies must form no cycle, and each extra collection validator given at construction runs
 * over the same rows. All three steps always run, and their messages are collected in that order.
 * The rows are held in a field that HasAtLeastOneGroup reads, so the property gives answers only
 * after ValidateAndReturnMessages stores them; each call replaces them.
 */
using Dorlavex.FS.Calculation;
using Dorlavex.FS.Calculation.Exceptions;
using Dorlavex.FS.Models;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FS.Validation
{
#pragma warning disable CA1062 // Validate arguments of public methods
    internal class StatementDetailCollectionValidator : IUpdateOrReplaceModelCollectionValidator<StatementDetail>
    {
        private IEnumerable<StatementDetail> _statementDetailsToValidate;

        private IEnumerable<IUpdateOrReplaceModelCollectionValidator<StatementDetail>> AdditionalValidators { get; }

        /// <summary>
        /// An empty collection has no group, so it always gets AT_LEAST_ONE_GROUP_REQUIRED.
        /// </summary>
        private bool HasAtLeastOneGroup => _statementDetailsToValidate.Any(d => d.IsGroup);

        public StatementDetailCollectionValidator(params IUpdateOrReplaceModelCollectionValidator<StatementDetail>[] additionalValidators)
        {
            // Omitting arguments to a params parameter gives an empty array, so the fallback list
            // applies only when null is passed explicitly.
            this.AdditionalValidators =
                additionalValidators
                ?? new List<IUpdateOrReplaceModelCollectionValidator<StatementDetail>>().AsEnumerable();
        }

        public List<Message> ValidateAndReturnMessages(IEnumerable<StatementDetail> models)
        {
            this._statementDetailsToValidate = models ?? throw new ArgumentNullException(nameof(models));
            var messages = new List<Message>();

            if (!HasAtLeastOneGroup)
            {
                messages.Add(new Message("AT_LEAST_ONE_GROUP_REQUIRED"));
            }

            this.ValidateCyclicDependenciesAndAddToMessages(messages);

            foreach (var validator in this.AdditionalValidators)
            {
                messages.AddRange(validator.ValidateAndReturnMessages(models));
            }

            return messages;
        }

        /// <summary>
        /// When validate throws a CyclicDependencyException, add its identifiers to messages.
        /// </summary>
        private void ValidateCyclicDependenciesAndAddToMessages(List<Message> messages)
        {
            try
            {
                // Building and validating the DAG from a copy of the rows is where cycles,
                // duplicate vertices and unknown dependencies surface as exceptions.
                new DAG<StatementDetail>(_statementDetailsToValidate.ToList())
                    .Validate();
            }
            catch (CyclicDependencyException cyclicDependencyException)
            {
                // For a cycle among rows a and b, the message reads
                // CYCLIC_DEPENDENCY_FOUND_FOR_IDENTIFIERS:[a], [b].
                var fluentValidationErrorMessage =
                    cyclicDependencyException.CyclicDependencyIdentifiers
                    .Select(identifier => "[" + identifier + "]");

                var message = $"CYCLIC_DEPENDENCY_FOUND_FOR_IDENTIFIERS:{string.Join(", ", fluentValidationErrorMessage)}";
                messages.Add(new Message(message));
            }
            catch (Exception exception) 
                when (exception is DuplicatedVerticesException || exception is UnknownDependenciesException)
            {
                // Duplicate vertices and unknown dependencies get one generic message with no
                // identifiers. Any other exception type is not caught and leaves the method.
                messages.Add(new Message("AN_ERROR_OCCURRED_VALIDATING_CYCLIC_DEPENDENCIES"));
            }
        }
    }
#pragma warning restore CA1062 // Validate arguments of public methods
}
