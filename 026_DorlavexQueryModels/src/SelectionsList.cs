using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.QueryModels
{
    /// <summary>
    /// Criteria tree in which Group criteria hold child lists in Selections.
    /// </summary>
    public class SelectionsList : List<QueryXml.Criteria>
    {
        /// <summary>
        /// Combines all sub-lists of selections (within groups) into one flat list of selections. 
        /// This could be used when matching or sorting criterion.
        /// </summary>
        public IList<QueryXml.Criteria> GetFlatOrderedCriterion()
        {
            var selectionList = new List<QueryXml.Criteria>();

            foreach (var criteria in this)
            {
                // Groups are replaced by their flattened children, depth-first, so the result
                // never contains a Group criterion itself.
                if (criteria.Type == QueryXml.CriteriaType.Group)
                {
                    selectionList.AddRange(criteria.Selections.GetFlatOrderedCriterion());
                    continue;
                }

                selectionList.Add(criteria);
            }

            return selectionList;
        }

        /// <summary>
        /// Compares whether this list of selections is a value-for-value base of the secondary list of selections.
        /// Can be used to determine whether the secondary list can contain extra division selections, plus other criteria and groupings.
        /// </summary>
        public bool IsBaseOf(SelectionsList otherList)
        {
            // Both the leaf criteria and the group structure must be covered for this list to
            // count as a base.
            if (!BaseEquals(GetFlatOrderedCriterion(), otherList.GetFlatOrderedCriterion()))
            {
                return false;
            }

            if (!BaseEquals(GetFlatOrderedGroupings(), otherList.GetFlatOrderedGroupings()))
            {
                return false;
            }

            return true;
        }

        public virtual void PopulateDefinedPeriodNames(Func<int, string> getDefinedPeriodNameByID)
        {
            foreach (var selection in this)
            {
                selection.PopulateDefinedPeriodNames(getDefinedPeriodNameByID);
            }
        }

        /// <summary>
        /// Combines all sub-lists of selections (within groups) into one flat list of selections, and also includes all group criterion. 
        /// This could be used when matching or sorting criterion.
        /// </summary>
        public IList<QueryXml.Criteria> GetFlatOrderedGroupings()
        {
            var selectionList = new List<QueryXml.Criteria>();

            foreach (var criteria in this)
            {
                if (criteria.Type == QueryXml.CriteriaType.Group)
                {
                    // The copy gets an empty child list so that matching compares group attributes
                    // only; children are matched separately by the recursion below.
                    var groupingCriteria = new QueryXml.Criteria();
                    groupingCriteria.CopyProperties(criteria);

                    groupingCriteria.Selections = new SelectionsList();

                    selectionList.Add(groupingCriteria);

                    selectionList.AddRange(criteria.Selections.GetFlatOrderedGroupings());
                }
            }

            return selectionList;
        }

        private static bool BaseEquals(IList<QueryXml.Criteria> listA, IList<QueryXml.Criteria> listB)
        {
            // Containment uses Criteria.Equals and ignores order and multiplicity. For example,
            // [A, A] is a base of [A, B], since the count is 2 >= 2 and A is present.
            return listB.Count() >= listA.Count() && listA.All(c => listB.Contains(c));
        }

        public virtual void Accept(IQueryXmlVisitor visitor)
        {
            foreach (var selection in this)
            {
                selection.Accept(visitor);
            }
        }
    }
}
