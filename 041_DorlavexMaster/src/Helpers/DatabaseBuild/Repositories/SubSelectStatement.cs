/*
 * Renders a bracketed SELECT that can serve as a table source, aliasing its own source as [item].
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    public class SubSelectStatement
    {
        private readonly List<string> _selectItems;
        private readonly string       _from;
        private readonly Maybe<string> _where;

        public SubSelectStatement(
            IEnumerable<string> select,
            string              from,
            Maybe<string>       where)
        {
            // Blank select items are dropped before joining, so a, "", b renders as a, b with no
            // empty entry between commas.
            _selectItems = select.Where(item => !string.IsNullOrWhiteSpace(item)).ToList();
            _from        = from;
            _where       = where;
        }

        /// <summary>
        /// A derived table, in brackets, that callers alias themselves (FROM {SQL} AS [item]).
        /// </summary>
        public string SQL => $"(SELECT {string.Join(", ", _selectItems)} FROM {_from} AS [item] {_where
            .Map(value => $"WHERE {value}")
            .GetValueOrDefault(string.Empty)})";
    }
}
