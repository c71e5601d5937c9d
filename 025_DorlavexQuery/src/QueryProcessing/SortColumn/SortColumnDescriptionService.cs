/*
 * Builds the column descriptions of a query's result so the sort column can be located. Queries
 * excluded by SortColumnIndexQuery.CanDetermineSortColumnIndex get an empty list, and all others
 * are described by the descriptor the factory picks for the view mode.
 */
using System.Collections.Generic;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.Query.QueryProcessing.SortColumn
{
    public class SortColumnDescriptionService
    {
        private IDescriptorFactory DescriptorFactory { get; }

        public SortColumnDescriptionService(IDescriptorFactory descriptorFactory)
        {
            DescriptorFactory = descriptorFactory;
        }

        public List<ColumnDescription> GetColumnDescriptions(SortColumnIndexQuery query)
        {
            if (query.IsPeriodStreamMode())
            {
                // In period stream mode, either a balance main stream or a balance variance stream
                // excludes the query. In period variance mode only the main stream counts.
                if (query.HasBbfStream() || query.HasBbfVarianceStream())
                {
                    return new List<ColumnDescription>();
                }
            }

            if (query.IsPeriodVarianceMode() && query.HasBbfStream())
            {
                return new List<ColumnDescription>();
            }
            
            return DescriptorFactory.CreateDescriptorForMode(query.Query.View.Mode).Describe(query);
        }
    }
}
