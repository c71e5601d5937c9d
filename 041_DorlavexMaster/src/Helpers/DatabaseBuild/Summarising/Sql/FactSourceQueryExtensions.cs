/*
 * Renders a fact-source query as one select statement and combines such statements into a create
 * view statement. AsSql collects output columns, predicates and group-by items as Maybe values,
 * drops the empty ones with Choose, and writes the where and group by sections only when something
 * remains. AsViewDefinition joins the rendered statements with union all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query;
using Shared.Extensions;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal static class FactSourceQueryExtensions
    {
        public static string AsSql(this IFactSourceQuery summarisationQuery)
        {
            var sb = new StringBuilder();
            // The select list order is fixed: streams ID, moment, period index, dimension, measure
            // and property columns, then record count and count big; a null entry becomes an empty
            // Maybe and is skipped.
            var columns = new List<Maybe<OutputColumn>> {summarisationQuery.StreamsID, summarisationQuery.Moment};
            columns.AddRange(summarisationQuery.PeriodIndexColumns.Select(p => Maybe<OutputColumn>.From(p)));
            columns.AddRange(summarisationQuery.DimensionColumns.Select(d => Maybe<OutputColumn>.From(d)));
            columns.AddRange(summarisationQuery.MeasureColumns.Select(m => Maybe<OutputColumn>.From(m)));
            columns.AddRange(summarisationQuery.PropertyColumns.Select(p => Maybe<OutputColumn>.From(p)));
            columns.Add(summarisationQuery.RecordCount);
            columns.Add(summarisationQuery.CountBig);
            var joins = summarisationQuery.QueryObjectJoins.Concat(summarisationQuery.EntityTableJoins);

            var predicates = new List<Maybe<Predicate>> { summarisationQuery.StreamFilterPredicate};
            predicates.AddRange(summarisationQuery.MTDPredicates.Select(p => Maybe<Predicate>.From(p)));

            var groupByItems = new List<Maybe<string>>();
            groupByItems.Add(summarisationQuery.StreamsIDGroupBy.Map(value => value.ToString()));
            groupByItems.Add(summarisationQuery.PeriodIndexGroupBy.Map(value => value.ToString()));
            var groupBys = groupByItems;
            groupBys.AddRange(summarisationQuery.DimensionGroupBys.Select(dg => Maybe<string>.From(dg.ToString())));

            // The spaces in the from line keep the query object, the hint and the joins apart when
            // the hint or joins are empty; each join ends with a newline, so where then starts its
            // own line.
            var noexpand = summarisationQuery.ShouldApplyNoExpand ? "with(noexpand)" : string.Empty;
            
            sb.AppendLine("select")
                .AppendLine(columns.Choose().Select(c => c.ToString()).Join("," + Environment.NewLine))
                .AppendLine("from")
                .Append($"{summarisationQuery.QueryObject} {noexpand} {joins.GetSqlFragment()}");

            // Predicates are joined with a newline and and, so the stream filter and every MTD
            // predicate must all hold.
            if (predicates.Choose().Any())
            {
                sb.AppendLine("where")
                    .AppendLine(predicates.Choose().Select(p => p.ToString()).Join(Environment.NewLine + "and "));
            }

            if (groupBys.Choose().Any())
            {
                sb.AppendLine("group by")
                    .AppendLine(groupBys.Choose().Join("," + Environment.NewLine));
            }

            return sb.ToString();
        }

        public static string AsViewDefinition(this IEnumerable<string> factSourceQuerySqls, Identifier viewName)
        {
            // Each statement from AsSql ends with a newline, so union all lands on its own line
            // between statements.
            return new StringBuilder()
                .AppendLine($"create view {viewName} as")
                .AppendLine(factSourceQuerySqls.Join("union all" + Environment.NewLine))
                .ToString();
        }
    }
}
