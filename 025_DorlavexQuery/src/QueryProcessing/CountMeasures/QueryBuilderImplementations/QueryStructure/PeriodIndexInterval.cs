/*
 * Plain start and end period index pair; nothing here checks their order.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure
{
    class PeriodIndexInterval
    {
        public int StartIndex { get; set; }

        public int EndIndex { get; set; }
    }
}
