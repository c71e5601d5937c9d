/*
 * Holds the parts of an INSERT INTO ... SELECT statement, checks them once at construction and
 * renders them as SQL text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    public class InsertIntoStatement : IInsertIntoStatement
    {
        private readonly string _into;
        private readonly List<string> _columns;
        private readonly List<string> _select;
        private readonly string _from;
        private readonly Maybe<string> _where;
        private readonly string _hint;

        public InsertIntoStatement(
            string             into,
            IEnumerable<string> columns,
            IEnumerable<string> select,
            string             from,
            Maybe<string>      where,
            string             hint = "")
        {
            // The sequences are materialised once, so validation and later rendering see the same
            // items.
            var col    = columns.ToList();
            var sel = select.ToList();
            ValidateArgs(into, col, sel, from, where);
            _into    = into;
            _columns = col;
            _select  = sel;
            _from    = from;
            _where   = where;
            _hint    = hint;
        }

        private static void ValidateArgs(string into, List<string> columns, List<string> select, string from, Maybe<string> where)
        {
            if (string.IsNullOrWhiteSpace(into))
                throw new ArgumentNullException(nameof(into), "Into clause cannot be empty");

            if (string.IsNullOrWhiteSpace(from))
                throw new ArgumentNullException(nameof(from), "From clause cannot be empty");

            // An empty column or select list throws ArgumentNullException, just as a blank target
            // or source does.
            if (columns?.Count == 0)
                throw new ArgumentNullException(nameof(columns), "Columns cannot be null");

            if (select?.Count == 0)
                throw new ArgumentNullException(nameof(select), "Select cannot be null");
            
            // A Maybe that has a value must not hold null; an empty Maybe means no WHERE clause.
            if(where.HasValue && where.Value == null)
                throw new ArgumentNullException(nameof(where), "Where cannot be null");
        }

        /// <summary>
        /// The source is always aliased [item], and the hint sits between the target and the column
        /// list. For example, into #t, columns a, b, select x, y, from src, with no where and no
        /// hint, yields INSERT INTO #t  (a, b) SELECT x, y FROM src AS [item] .
        /// </summary>
        public string SQL => $"INSERT INTO {_into} {_hint} ({string.Join(", ", _columns)}) SELECT {string.Join(", ", _select)} FROM {_from} AS [item] {_where
            .Map(value => $"WHERE {value}")
            .GetValueOrDefault(string.Empty)}";
    }
}
