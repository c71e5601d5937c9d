/*
 * Holds one SQL object identifier for the budget stream sequence, schema-qualified and in
 * bracketed form.
 */
namespace Dorlavex.Master.BFP
{
    internal static class Constants
    {
        public const string BUDGET_STREAM_SEQUENCE_OBJECT_IDENTIFIER = "[dbo].[BfpBudgetStreamID]";
    }
}
