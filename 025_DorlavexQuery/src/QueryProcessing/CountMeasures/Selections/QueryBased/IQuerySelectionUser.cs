using Dorlavex.QueryModels;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.QueryBased
{
    /// <summary>
    /// Records, from the query's criteria of the types it supports, the selections it needs.
    /// </summary>
    internal interface IQuerySelectionUser
    {
        bool IsSelectionTypeSupported(QueryXml.CriteriaType criteriaType);

        void PopulateSelection(QuerySelections querySelections, QueryXml.Criteria selection, string selectionDimension, RestrictionCondition condition);
    }
}
