using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.QueryModels
{
    public static class QueryXmlSelectionsHelper
    {
        /// <summary>
        /// Builds an entity criterion for one dimension with one entity per link. Entities must be
        /// non-null; an empty list yields a criterion with no entities.
        /// </summary>
        public static QueryXml.Criteria CreateEntitySelection(string dimension, List<string> entities)
        {
            var criteria = new QueryXml.Criteria
            {
                Type = QueryXml.CriteriaType.Entity,
                Dimension = dimension
            };
            
            foreach (var entity in entities)
            {
                criteria.Entities.Add(new QueryXml.Entity(entity));
            }
            
            return criteria;
        }

        /// <summary>
        /// Both Selections and LockSelections properties only contain top-level summary or division selections and
        /// selection groups, and calculated selections; all divisions are combined into a single, flat list.
        /// This helper method combines both Selections and LockSelections into a complete flat list of criteria.
        /// </summary>
        public static IList<QueryXml.Criteria> GetAllFlatCriteria(this QueryXml queryXml)
        {
            // A missing Selections list is treated as empty so the concatenation never sees null.
            IList<QueryXml.Criteria> selections = queryXml.Selections?.GetFlatOrderedCriterion();
            if (selections == null)
            {
                selections = new List<QueryXml.Criteria>();
            }

            IList<QueryXml.Criteria> lockSelections = queryXml.LockSelections?.GetFlatOrderedCriterion() ??
                                                      new List<QueryXml.Criteria>();

            // Selections come first and lock selections after them, each keeping its flattened
            // order.
            var combined = selections.Concat(lockSelections).ToList();
            
            return combined;
        }

        /// <summary>
        /// Both Selections and LockSelections properties only contain top-level summary or division selections and
        /// selection groups, and calculated selections; all divisions are combined into a single, flat list.
        /// This helper method combines both Selections and LockSelections into a complete flat list of criteria.
        /// </summary>
        public static IList<QueryXml.Criteria> GetAllFlatGroupings(this QueryXml queryXml)
        {
            // Unlike GetAllFlatCriteria, this returns only group criteria, copied without their
            // children.
            IList<QueryXml.Criteria> selections = queryXml.Selections?.GetFlatOrderedGroupings();
            if (selections == null)
            {
                selections = new List<QueryXml.Criteria>();
            }

            IList<QueryXml.Criteria>
                lockSelections = queryXml.LockSelections?.GetFlatOrderedGroupings() ??
                                 new List<QueryXml.Criteria>();

            return selections.Concat(lockSelections).ToList();
        }

        /// <summary>
        /// Checks Selections only; LockSelections are not searched. Selections must be non-null.
        /// </summary>
        public static bool HasCountMeasureSelections(QueryXml query)
        {
            return SelectionsListHasCountMeasure(query.Selections);
        }

        private static bool SelectionsListHasCountMeasure(SelectionsList selectionList)
        {
            foreach (var selection in selectionList)
            {
                if (selection.DataPointBase?.CountMeasure != null)
                {
                    return true;
                }

                var hasVarianceWithCountMeasure = selection.DataPointVariance?.CountMeasure != null;
                if (hasVarianceWithCountMeasure)
                {
                    return true;
                }

                // DataPoints is dereferenced without a null check, so every criterion reaching
                // this line must have a non-null list.
                var listHasCountMeasure = selection.DataPoints.Any(dp => dp.CountMeasure != null);
                if (listHasCountMeasure)
                {
                    return true;
                }

                var subSelectionsHasCountMeasure =
                    selection.Selections != null && SelectionsListHasCountMeasure(selection.Selections);
                if (subSelectionsHasCountMeasure)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
