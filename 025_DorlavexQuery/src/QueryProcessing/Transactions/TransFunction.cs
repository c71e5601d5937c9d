/*
 * Records that a calculated measure's source uses a given TRANS function variant.
 */
namespace Dorlavex.Query.QueryProcessing.Transactions
{
    public class TransFunction
    {
        public string MeasureName { get; set; }
        public string TransFunctionName { get; set; }
    }
}
