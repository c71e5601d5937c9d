/*
 * Thrown when parameter expansion reaches its pass limit; the message includes the original input
 * and the partly expanded result.
 */
using System;

namespace Dorlavex.Sync.Client.ParametersProvider
{
    public class ParameterRecursionDepthExceededException : Exception
    {
        public ParameterRecursionDepthExceededException(string input, string result, int recursionLimit) : base(
            $"Exceeded recursion limit of {recursionLimit} for input '{input}'. Got result: '{result}'")
        {
        }
    }
}
