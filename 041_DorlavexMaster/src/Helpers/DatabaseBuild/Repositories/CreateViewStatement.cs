/*
 * Builds a CREATE VIEW statement that selects the given items from a source table aliased as
 * [item], with an optional filter. The constructor rejects a blank view name, an empty or
 * all-blank select list and a blank source, so the SQL getter can put the text together without
 * further checks.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

using CSharpFunctionalExtensions;
using Dorlavex.FluentSql;
namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    public class CreateViewStatement
    {
        private readonly List<string> _selectItems;
        private readonly string _from;
        private readonly Maybe<string> _where;

        public string TargetView { get; }

        public CreateViewStatement(string viewName,
            IEnumerable<string> select, string from,
            Maybe<string> where)
        {
            if (string.IsNullOrWhiteSpace(viewName))
                throw new ArgumentNullException(nameof(viewName), "Create View statement must specify a target view.");

            // Null, empty and all-blank lists all throw; for example ["", " "] throws, while ["",
            // "Amount"] passes and keeps only Amount.
            if (select == null || !select.Any() || select.All(item => string.IsNullOrWhiteSpace(item)))
                throw new ArgumentNullException(nameof(select), "Create View statement must specify select list items.");

            if (string.IsNullOrWhiteSpace(from))
                throw new ArgumentNullException(nameof(from), "Create View statement must specify a table source.");

            TargetView = viewName;
            _selectItems = select.Where(item => !string.IsNullOrWhiteSpace(item)).ToList();
            _from = from;
            _where = @where;
        }

        public String SQL
        {
            get
            {
                var innerSelect = string.Join(", ", _selectItems);
                // With no filter the clause is an empty string, so the statement ends after the
                // alias.
                var whereClause = _where.Map(w => $@"Where {_where}").GetValueOrDefault("");

                var sql = $@"Create View {SyncSchemaRepository.GetQualifiedName(TargetView)} As Select {innerSelect} From {SyncSchemaRepository.GetQualifiedName(_from)} As [item] {whereClause}";
                return sql;
            }
        }
    }
}
