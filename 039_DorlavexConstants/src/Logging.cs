/*
 * Names the log entry type used for exceptions.
 */
using System;

namespace Dorlavex.Constants
{
    public static class Logging
    {
        public static class Types
        {
            public const string EXCEPTION = "Exception";
        }
    }
}
