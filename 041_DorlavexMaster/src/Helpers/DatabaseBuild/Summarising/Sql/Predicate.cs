/*
 * Base for SQL predicates: each subclass must render itself through ToString, using
 * PredicateTypeAsSqlText for the operator.
 */
using System;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal abstract class Predicate
    {
        protected Predicate(PredicateType predicateType)
        {
            PredicateType = predicateType;
        }

        public PredicateType PredicateType { get; }

        public abstract override string ToString();

        /// <summary>
        /// Only LessThanOrEqualTo and In have SQL text; any other type throws NotSupportedException
        /// when the predicate is rendered, not when it is built.
        /// </summary>
        protected string PredicateTypeAsSqlText
        {
            get
            {
                switch (PredicateType)
                {
                    case PredicateType.LessThanOrEqualTo:
                        return "<=";
                    case PredicateType.In:
                        return "in";
                    default:
                        throw new NotSupportedException("Unsupported predicate type.");
                }
            }
        }
    }
}
