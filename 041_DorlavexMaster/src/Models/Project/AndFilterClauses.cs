using System;
using System.Data.SqlClient;

namespace Dorlavex.Master.Models.Project
{
    /// <summary>
    /// A string preceded with an ' AND ' and 
    /// with in-built SqlParameterless that can be join.
    /// </summary>
    public class AndFilterClauses
    {
        private readonly string _clause;
        private readonly SqlParameter[] _parameters;

        public AndFilterClauses()
            : this(string.Empty, new SqlParameter[] { })
        {
        }

        public AndFilterClauses(string clause)
            : this(clause, new SqlParameter[] { })
        {
        }

        /// <summary>
        /// Leading and trailing spaces are trimmed, so an all-space clause becomes empty and is
        /// treated as no clause.
        /// </summary>
        public AndFilterClauses(string clause, SqlParameter[] parameters)
        {
            if (clause == null || parameters == null) throw new ArgumentNullException("clause or parameters are null, this is not valid");
            _clause = clause.Trim();
            _parameters = parameters;
        }

        /// <summary>
        /// Returns a new instance; neither operand changes. Parameters of this instance come first,
        /// then those of the joined one.
        /// </summary>
        public AndFilterClauses Join(AndFilterClauses newClauses)
        {
            // Make a new list of SqlParameters as a combination of both sets.
            var newParameters = new SqlParameter[_parameters.Length + newClauses._parameters.Length];
            Array.Copy(_parameters, 0, newParameters, 0, _parameters.Length);
            Array.Copy(newClauses._parameters, 0, newParameters, _parameters.Length, newClauses._parameters.Length);

            // If one is empty use none, otherwise use and.
            var comparison = (_clause.Length > 0 && newClauses._clause.Length > 0) ? " AND " : string.Empty;
            return new AndFilterClauses(_clause + comparison + newClauses._clause, newParameters);
        }

        public string ToStringPrefix(string prefix)
        {
            return _clause != string.Empty ? (prefix + " " + _clause) : string.Empty;
        }

        public string GetClause()
        {
            return _clause;
        }

        public SqlParameter[] GetSqlParameters()
        {
            // Returns the internal array itself, so changes by the caller affect this instance.
            return _parameters;
        }
    }
}
