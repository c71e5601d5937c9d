/*
 * Base for column constraints, giving them value equality based on the SQL text they render.
 */
using System.Collections.Generic;

namespace Dorlavex.FluentSql.DataDefinition
{
    public abstract class Constraint : ISQLElement
    {
        public abstract string SQL { get; }

        public abstract IEnumerable<ISQLElement> Children { get; }

        public override bool Equals(object obj)
        {
            return Equals(obj as Constraint);
        }

        public override int GetHashCode()
        {
            return SQL.GetHashCode();
        }

        /// <summary>
        /// Two constraints are equal when their SQL strings match, even across different
        /// subclasses. A null argument, or a non-Constraint passed to Equals(object), gives false.
        /// GetHashCode hashes the same text, so equal constraints hash alike.
        /// </summary>
        public bool Equals(Constraint other)
        {
            return !ReferenceEquals(other, null) && SQL == other.SQL;
        }

        public static bool operator == (Constraint a, Constraint b)
        {
            // The same reference, including both null, counts as equal before any SQL is rendered.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(Constraint a, Constraint b)
        {
            return !(a == b);
        }
    }
}
