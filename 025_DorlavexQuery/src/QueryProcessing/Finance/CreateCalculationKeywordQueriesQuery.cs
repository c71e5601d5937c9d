/*
 * Defines the keyword kinds that an expression calculation can reference, plus the input bundle
 * read by the keyword-query handler. The base class has only a protected constructor, so only
 * subclasses can be created. The handler picks keywords out with OfType, which means any other
 * subclass yields no query. The bundle carries the keyword list and everything the stat and
 * balance generators need.
 */
using System;
using System.Collections.Generic;
using Shared.CQS;
using Shared.DateTimeProvider;
using Shared.Sql.Connection;
using Dorlavex.FS.Models;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.InternalResult;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;

namespace Dorlavex.Query.QueryProcessing.Finance
{
    internal abstract class ExpressionCalculationKeyword
    {
        protected ExpressionCalculationKeyword()
        {
        }
    }
    
    /// <summary>
    /// Stat keywords are not grouped; the whole list is handed to the stat query builder together.
    /// </summary>
    internal class StatKeyword : ExpressionCalculationKeyword
    {
        internal string MeasureName { get; set; }
        internal string StreamName { get; set; }
        internal string Function { get; set; }
        internal string FunctionName { get; set; }
    }

    internal class BalanceSheetEntity : ExpressionCalculationKeyword
    {
        internal string StatementName { get; set; }
        internal BalanceSheetEntityType EntityType { get; set; }
    }

    internal class AccountEntity : ExpressionCalculationKeyword
    {
        internal string AccountCode { get; set; }
    }

    internal class CreateCalculationKeywordQueriesQuery : IQuery<IList<DatabaseQuery>>
    {
        /// <summary>
        /// The default empty list lets the handler call OfType without a null check. If the
        /// property is set to null, Handle throws.
        /// </summary>
        internal IList<ExpressionCalculationKeyword> ExpressionCalculationKeywords { get; set; } = new List<ExpressionCalculationKeyword>();
        internal IList<BudgetMapping> BudgetMappings { get; set; } = new List<BudgetMapping>();
        internal IList<QueryXml.Column> Columns { get; set; } = new List<QueryXml.Column>();
        internal IQueryContext Context { get; set; }
        internal IQueryRequest Request { get; set; }
        internal IQueryFlags QueryFlags { get; set; }
        /// <summary>
        /// Called once per Handle call. The handler opens the returned connection and disposes it,
        /// so ownership of that connection passes to the handler.
        /// </summary>
        internal Func<IWrappedDBConnection> DbConnectionRetriever { get; set; }
        internal ICurrentDateTimeProvider CurrentDateTimeProvider { get; set; }
        internal NormalizedRestriction Restrictions { get; set; }
        internal IDefinedPeriodRetriever DefinedPeriodRetriever { get; set; }
        internal StatementWithDetails Statement { get; set; }
    }
}
