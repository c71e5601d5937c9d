/*
 * Builds a SELECT … INTO statement that copies the chosen items from a source table, aliased as
 * [item], into a new table, with an optional WHERE filter. The text is rebuilt on each read of SQL
 * from the values fixed at construction.
 */
using System.Collections.Generic;
using System.Linq;

using CSharpFunctionalExtensions;
using Dorlavex.FluentSql;
namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    public class CreateTempTableStatement: ITableCreatorStatement
    {
        private readonly List<string> _selectItems;
        private readonly string _from;
        private readonly Maybe<string> _where;

        public string TargetTable { get; }

        public CreateTempTableStatement(string tempTableName,
            IEnumerable<string> select, string from,
            Maybe<string> where)

        {
            TargetTable = tempTableName;
            // Blank select entries are dropped here so the joined column list carries no empty
            // items between its commas.
            _selectItems = select.Where(item => !string.IsNullOrWhiteSpace(item)).ToList();
            _from = from;
            _where = @where;
        }

        /// <summary>
        /// Creates the temp table from the selected items of the source, aliased as [item].
        /// </summary>
        public string SQL => $"Select {string.Join(", ", _selectItems)} Into {SyncSchemaRepository.ForceQuoted(TargetTable)} From {SyncSchemaRepository.GetQualifiedName(_from)} As [item] {_where.Map(w => $"Where {w}").GetValueOrDefault("")}";
    }
}
