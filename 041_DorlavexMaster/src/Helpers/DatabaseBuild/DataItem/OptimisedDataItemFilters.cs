/*
 * Supplies a data item's filter SQL and parameters, returning nothing when the item's
 * materialisation result says the filters were already included. Otherwise, the general filter
 * clauses and the out-of-range date predicate are each returned only when they are not blank.
 * GetSql joins whichever of the two are present into one clause, with the date predicate fully
 * qualified for the given database.
 */
using System.Data.Common;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    /// <summary>
    /// Values that are filtered out at an earlier stage of the pipeline shouldn't be re-filtered at a later stage.
    /// </summary>
    public class OptimisedDataItemFilters : IDataItemFilters
    {
        private readonly DataItems _dataItem;

        public OptimisedDataItemFilters(DataItems dataItem)
        {
            _dataItem = dataItem;
        }

        public Maybe<AndFilterClauses> GetFilterClauses()
        {
            if (CanSkipFilters())
                return Maybe.None;

            if (!string.IsNullOrWhiteSpace(_dataItem.GetFilterClauses().GetClause()))
                return _dataItem.GetFilterClauses();

            return Maybe.None;
        }

        public Maybe<OutOfRangeDateFieldFilter> GetDateFilter()
        {
            if (CanSkipFilters())
                return Maybe.None;

            // The filter is kept unless it exists with a blank predicate. When it is absent, Map
            // gives None and GetValueOrDefault(false) gives false, so the empty Maybe is returned,
            // which matches None.
            if (!_dataItem.OutOfRangeDateFieldFilter.Map(filter => string.IsNullOrWhiteSpace(filter.Predicate)).GetValueOrDefault(false))
                return _dataItem.OutOfRangeDateFieldFilter;

            return Maybe.None;
        }

        /// <summary>
        /// With no clauses this returns an empty array, not null.
        /// </summary>
        public DbParameter[] GetParameters() => GetFilterClauses().Map(clauses => clauses.GetSqlParameters().ToArray<DbParameter>()).GetValueOrDefault(System.Array.Empty<DbParameter>());

        public Maybe<string> GetFilterClausesSql() => GetFilterClauses()
                                                      .Map(value => value.GetClause());
        public Maybe<string> GetDateFilterSql(string databaseName) => GetDateFilter()
                                                                      .Map(filter => SyncSchemaRepository.FullyQualifyRegex(filter.Predicate, databaseName));

        public Maybe<string> GetSql(string databaseName)
        {
            var dateFilterSql = GetDateFilterSql(databaseName);
            if (!dateFilterSql.HasValue) return GetFilterClausesSql();

            var filterClausesUnwrapped = GetFilterClauses();
            if (!filterClausesUnwrapped.HasValue) return dateFilterSql;

            // When both parts are present, the date predicate is wrapped as its own AND clause and
            // joined onto the existing clauses.
            var dateFilterAndClause = new AndFilterClauses(dateFilterSql.Value);

            return filterClausesUnwrapped.Value.Join(dateFilterAndClause).GetClause();
        }

        private bool CanSkipFilters() => _dataItem.MaterialisationResult.Map(result => result.IncludedFilters).GetValueOrDefault(false);
    }
}
