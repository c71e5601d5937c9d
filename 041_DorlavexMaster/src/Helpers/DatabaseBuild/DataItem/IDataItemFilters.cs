using System.Data.Common;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    /// <summary>
    /// Every SQL form here is a Maybe and is empty when no filter applies. The returned SQL leaves
    /// out WHERE, so the caller adds the keyword, and GetParameters supplies the values that the
    /// SQL refers to.
    /// </summary>
    public interface IDataItemFilters
    {
        /// <summary>
        /// Gets the filter clauses, stored using and/or operators.
        /// </summary>
        Maybe<AndFilterClauses> GetFilterClauses();

        /// <summary>
        /// Gets the date filter.
        /// </summary>
        Maybe<OutOfRangeDateFieldFilter> GetDateFilter();

        /// <summary>
        /// Gets all the parameters for the filter.
        /// </summary>
        DbParameter[] GetParameters();

        /// <summary>
        /// Gets the filter clauses evaluated into SQL.
        /// </summary>
        Maybe<string> GetFilterClausesSql();

        /// <summary>
        /// Gets the date filter evaluated into SQL.
        /// </summary>
        Maybe<string> GetDateFilterSql(string databaseName);

        /// <summary>
        /// Get the filter evaluated into SQL, without the WHERE keyword.
        /// </summary>
        /// <param name="databaseName">The name of the database to be used in the SQL.</param>
        Maybe<string> GetSql(string databaseName);
    }
}
