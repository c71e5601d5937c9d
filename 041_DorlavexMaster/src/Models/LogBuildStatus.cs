/*
 * Five build outcomes for logs; Success is 0, the default value.
 */
namespace Dorlavex.Master.Models
{
    public enum LogBuildStatus
    {
        Success,
        Verified,
        Failed,
        Unknown,
        Suspended
    }
}
