/*
 * Renders a SELECT * INTO statement that creates a table from a source, optionally filtered;
 * SyncSchemaRepository.CreateTable drops the target first and then runs it.
 */
using System;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    public class SelectIntoStatement : ITableCreatorStatement
    {
        private readonly string _from;
        private readonly Maybe<string> _where;

        public string TargetTable { get; }

        public SelectIntoStatement(
            string              into,
            string              from,
            Maybe<string>       where)
        {
            // A blank target or source throws at construction, so the SQL never renders an empty
            // name.
            if (string.IsNullOrWhiteSpace(into))
                throw new ArgumentNullException(nameof(into), "Select Into statement must specify a target table.");
            if (string.IsNullOrWhiteSpace(from))
                throw new ArgumentNullException(nameof(@from), "Select Into statement must specify a table source.");

            TargetTable    = into;
            _from = @from;
            _where  = where;
        }

        /// <summary>
        /// The target is bracket-quoted unless it already is, and an empty where produces no
        /// clause.
        /// </summary>
        public string SQL => $"Select * Into {SyncSchemaRepository.ForceQuoted(TargetTable)} From {_from} As [item] {_where.Map(w => $"Where {_where}").GetValueOrDefault("")}";
    }
}
