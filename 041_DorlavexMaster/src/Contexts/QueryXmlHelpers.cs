/*
 * Parses query XML and decides whether an incoming query may stand in for a persisted one.
 * ConvertFromXmlString turns any parse exception into null. The match check runs a series of
 * stricter tests in order and returns false at the first one that fails. DoQueriesMatch supplies
 * the tolerant whole-query comparison that the check starts from.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.QueryModels;
using System;
using System.Linq;

namespace Dorlavex.Master.Contexts
{
    public class QueryXmlHelpers : IQueryXmlHelpers
    {
        /// <summary>
        /// Callers must treat null as unparseable input, because every exception from FromXml is
        /// swallowed here, whatever its type.
        /// </summary>
        public QueryXml ConvertFromXmlString(string queryXml)
        {
            try
            {
                return QueryXml.FromXml(queryXml);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool DoesIncomingQueryMatchOriginalQuery(QueryXml incomingQuery, QueryXml persistedQuery)
        {
            // The first gate compares the whole queries while ignoring the publish version. The
            // column, mode, Pareto, format and selection checks below then apply rules of their
            // own.
            var match = DoQueriesMatch(incomingQuery, persistedQuery, QueryXml.ComparisonTolerance.IgnorePublishVersion);
            if (!match)
            {
                return match;
            }

            // A custom-mode pie chart is compared on its first column only, so any further columns
            // may differ. Every other query compares all columns, ignoring aliases.
            if (incomingQuery.View.Kind == "Chart" && incomingQuery.Chart.Type == "PieChart" && incomingQuery.View.Mode == "Custom")
            {
                match = incomingQuery.Columns.First().Equals(persistedQuery.Columns.First());
            }
            else
            {
                match = QueryXml.EqualityWithToleranceComparer<QueryXml.Column>.Equals(incomingQuery.Columns, persistedQuery.Columns,
                    QueryXml.ComparisonTolerance.IgnoreColumnAliases);
            }

            if (!match)
            {
                return match;
            }

            if (incomingQuery.View.Kind == "Chart")
            {
                // Chart modes are keyed on the persisted mode. A persisted PeriodVariance accepts
                // an incoming Variance or PeriodVariance, and PeriodStream accepts Stream or
                // PeriodStream. Any other mode must match exactly.
                switch (persistedQuery.View.Mode)
                {
                    case "PeriodVariance":
                        match = incomingQuery.View.Mode == "Variance" || incomingQuery.View.Mode == "PeriodVariance";
                        break;
                    case "PeriodStream":
                        match = incomingQuery.View.Mode == "Stream" || incomingQuery.View.Mode == "PeriodStream";
                        break;
                    default:
                        match = incomingQuery.View.Mode == persistedQuery.View.Mode;
                        break;
                }
            }
            else
            {
                match = incomingQuery.View.Mode == persistedQuery.View.Mode;
            }
            if (!match)
            {
                return match;
            }

            // Pareto may be off in the incoming query when the persisted one has it on, but not
            // the other way round.
            if (incomingQuery.View.ShowPareto && !persistedQuery.View.ShowPareto)
            {
                return false;
            }

             // Format may differ only when the incoming query is a bullet chart.
             if (incomingQuery.View.Format != persistedQuery.View.Format)
             {
                 if (incomingQuery.View.Kind != "Chart" || incomingQuery.Chart.Type != "BulletChart")
                 {
                     return false;
                 }
             }

            // The last test decides the result: IsBaseOf is called on the persisted selections
            // with the incoming ones.
            match = persistedQuery.Selections.IsBaseOf(incomingQuery.Selections);
            return match;
        }

        public bool DoQueriesMatch(QueryXml q1, QueryXml q2, QueryXml.ComparisonTolerance tolerance)
        {
            return QueryXml.EqualityWithToleranceComparer<QueryXml>.Equals(q1, q2, tolerance);
        }
    }
}
