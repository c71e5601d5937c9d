/*
 * Decides whether to send: a test or alert always sends, otherwise zero rows block sending only
 * when suppressOnEmptyResult is set.
 */
namespace Dorlavex.Models.Subscriptions
{
    public static class ShouldSendBasedOnResults
    {
        public static bool Evaluate(bool isTest, bool isAlert, bool suppressOnEmptyResult, int resultRowCount)
        {
            if (isTest || isAlert)
                return true;

            return !(suppressOnEmptyResult && resultRowCount == 0);
        }
    }
}
