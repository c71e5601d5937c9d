namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations
{
    /// <summary>
    /// Builds the count measures SQL for one view mode.
    /// </summary>
    internal interface IQueryBuilder
    {
        IQueryBuilderResult Handle(QueryBuilderQuery query);
    }
}
