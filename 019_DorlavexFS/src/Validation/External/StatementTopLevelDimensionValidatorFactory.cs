/*
 * Creates StatementTopLevelDimensionValidator instances for statements. Each one gets the other
 * statements being validated together with two name lists fixed at construction: every dimension
 * name in the database, and the child dimension names of the account dimension. The constructor
 * throws ArgumentNullException if either list is null.
 */
using System;
using System.Collections.Generic;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Validation.External
{
    public class StatementTopLevelDimensionValidatorFactory : SinglularModelValidatorFactory<Statement>
    {
        public StatementTopLevelDimensionValidatorFactory(IEnumerable<string> allDatabaseDimensionNames, IEnumerable<string> childDimensionNamesOfAccount)
        {
            AllDatabaseDimensionNames = allDatabaseDimensionNames ?? throw new ArgumentNullException(nameof(allDatabaseDimensionNames));
            ChildDimensionNamesOfAccount = childDimensionNamesOfAccount ?? throw new ArgumentNullException(nameof(childDimensionNamesOfAccount));
        }

        IEnumerable<string> AllDatabaseDimensionNames { get; }

        IEnumerable<string> ChildDimensionNamesOfAccount { get; }

        /// <summary>
        /// Each call creates a new validator, and all of them share the same two name lists.
        /// </summary>
        public override SingularModelValidator<Statement> CreateValidator(IEnumerable<Statement> otherModels, IEnumerable<ISingularModelValidatorFactory<Statement>> externalValidatorFactories = null)
        {
            return new StatementTopLevelDimensionValidator(otherModels, AllDatabaseDimensionNames, ChildDimensionNamesOfAccount);
        }
    }
}
