/*
 * Holds a column's constraints as an immutable set. Each With call merges the new constraints with
 * the current ones and drops duplicates. It then returns either a fresh instance or an Error when
 * a rule is broken. The original instance is never changed, so callers must keep the returned
 * value. Enumeration yields the stored constraints in the order they were first added.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Dorlavex.FluentSql.DataDefinition
{
    public class ColumnConstraints : IEnumerable<Constraint>
    {
        private readonly List<Constraint> _constraints;

        public ColumnConstraints()
        {
            _constraints = new List<Constraint>();
        }

        /// <summary>
        /// Used by With. ToList materialises the lazy query built there, so the stored list holds
        /// exactly the constraints that passed the checks.
        /// </summary>
        private ColumnConstraints(IEnumerable<Constraint> constraints)
        {
            _constraints = constraints.ToList();
        }

        public Result<ColumnConstraints, Error> With(Constraint constraint)
        {
            return With(new[] { constraint });
        }
        public Result<ColumnConstraints, Error> With(params Constraint[] constraints)
        {
            // Distinct removes constraints that are equal by their default equality before
            // counting, so adding the same constraint again is not an error. Two unequal
            // NullableConstraint values count as 2 and fail the first check.
            var updatedConstraints = _constraints.Concat(constraints).Distinct();
            if (updatedConstraints.Count(c => c is NullableConstraint) > 1)
            {
                return ConstraintsCannotMixNullability;
            }
            if (updatedConstraints.Count(c => c is ForeignKeyColumnConstraint) > 1)
            {
                return ColumnCannotHaveMoreThanOneForeignKey;
            }
            if (updatedConstraints.Count(c => c is DefaultConstraint) > 1)
            {
                return ColumnCannotHaveMoreThanOneDefault;
            }
            return new ColumnConstraints(updatedConstraints);
        }

        public IEnumerator<Constraint> GetEnumerator()
        {
            return _constraints.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static Error ConstraintsCannotMixNullability => new Error("Column cannot be both nullable and non-nullable.");
        private static Error ColumnCannotHaveMoreThanOneForeignKey => new Error("Column cannot have more than one foreign key.");
        private static Error ColumnCannotHaveMoreThanOneDefault => new Error("Column cannot have more than one default.");
        private static Error ColumnCannotMixIdentityAndDefault => new Error("Column cannot be an identity column and have a default.");
    }
}
