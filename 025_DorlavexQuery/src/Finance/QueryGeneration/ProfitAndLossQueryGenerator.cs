/*
 * Builds profit and loss queries on FinanceQueryGeneratorBase. Variance columns read each budget
 * mapping's profit and loss stream. When a non-custom query without matrix criteria includes
 * periods, shows totals and spans more than one current period, a group of data columns is added
 * before the base class adds its own.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS.Models;
using Dorlavex.Query.Extensions;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class ProfitAndLossQueryGenerator : FinanceQueryGeneratorBase
    {
        public ProfitAndLossQueryGenerator(IQueryContext context, IQueryRequest request, IQueryFlags flags, IDefinedPeriodRetriever definedPeriodRetriever)
            : base(context, request, flags, definedPeriodRetriever) {}

        protected override string VarianceStreamSelector(BudgetMapping budgetMapping)
        {
            return budgetMapping.ProfitAndLossStream;
        }

        protected override void AddColumns()
        {
            if (HasIncludePeriodsTotalGroup(NewQuery))
            {
                // The group comes from the data columns handler with IncludePeriods forced false
                // and the view's first measure; First throws if the view has no measures.
                var dataColumns = GetFsDataColumnsHandler.Handle(new Dorlavex.Query.QueryProcessing.Finance.Handlers.GetFsDataColumns
                {
                    IncludePrevious = NewQuery.View.IncludePrevious,
                    IncludePriorPrevious = NewQuery.View.IncludePriorPrevious,
                    IncludeLastPeriod = NewQuery.View.IncludeLastPeriod,
                    HideTotal = NewQuery.View.HideTotal,
                    IncludePeriods = false,
                    MatrixCriteriaList = NewQuery.Matrix?.CriteriaList,
                    Stream = NewQuery.View.Stream,
                    DefinedPeriod = this.DefinedPeriod,
                    DatabaseMetadata = this.DatabaseMetadata,
                    UserNow = this.UserNow,
                    VarianceStreamMaps = GetVarianceStreams(),
                    BudgetPeriod = NewQuery.View.FinancialStatement?.BudgetPeriod,
                    Measure = NewQuery.View.Measures.First().Name
                });
                
                NewQuery.Columns.AddRange(dataColumns);
            }

            base.AddColumns();
        }

        private bool HasIncludePeriodsTotalGroup(QueryXml query)
        {
            // Finance custom is judged on the original query, the rest on the query being built;
            // e.g. a defined period with one current moment adds no group.
            var isNotFinanceCustom = !OriginalQuery.IsFinanceCustom();
            var isMatrixColumnsClear = query.Matrix?.CriteriaList == null;
            return isNotFinanceCustom
                && isMatrixColumnsClear
                && query.View.IncludePeriods 
                && !query.View.HideTotal 
                && DefinedPeriod.CurrentMoments(DatabaseMetadata, UserNow).Count() > 1;
        }
    }
}
