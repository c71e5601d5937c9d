/*
 * Collects, without duplicates, every dimension name a query needs: the view's own dimension, the
 * count measure names, the dimensions of its selections and lock selections, and the split
 * dimensions of the restriction.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations
{
    internal class GetRequiredDimensions : IQueryHandler<GetRequiredDimensionsQuery, ISet<string>>
    {
        public ISet<string> Handle(GetRequiredDimensionsQuery query)
        {
            var selectionDimensions = this.GetDimensionsInSelections(query.Query);

            // The HashSet keeps names unique: view dimension A, count measures B and C and a
            // selection on A give {A, B, C}.
            var requiredDimensions = new HashSet<string>() {query.Query.View.Dimension};
            requiredDimensions.UnionWith(query.Query.View.CountMeasures.Select(c => c.Name));
            requiredDimensions.UnionWith(selectionDimensions);
            this.AddDimensionsFromRestriction(query.Restriction, requiredDimensions);

            return requiredDimensions;
        }

        private void AddDimensionsFromRestriction(RestrictionXml restriction, ISet<string> dimensions)
        {
            var dimensionSplitCriteria = restriction?.DimensionSplitCriteria;
            // A missing restriction, or a restriction without split criteria, adds nothing.
            if (dimensionSplitCriteria == null)
            {
                return;
            }

            foreach (var criteria in dimensionSplitCriteria)
            {
                dimensions.Add(criteria.Dimension);
            }
        }

        private IEnumerable<string> GetDimensionsInSelections(QueryXml query)
        {
            return this.GetDimensions(query.Selections)
                       .Concat(this.GetDimensions(query.LockSelections));
        }

        /// <summary>
        /// A null list yields an empty sequence, and null entries are skipped.
        /// </summary>
        private IEnumerable<string> GetDimensions(SelectionsList selections)
        {
            return selections
                       ?.Where(selection => selection != null)
                       .Select(selection => selection.Dimension)
                  ?? new List<string>();
        }
    }
}
