using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    /// <summary>
    /// Holds a select list with blank and whitespace entries dropped, plus a source and an optional
    /// filter.
    /// </summary>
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
            _selectItems = select.Where(item => !string.IsNullOrWhiteSpace(item)).ToList();
            _from        = from;
            _where       = where;
        }
    }
}
