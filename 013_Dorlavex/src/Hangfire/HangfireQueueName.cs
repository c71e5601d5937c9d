namespace Dorlavex.Hangfire
{
    /// <summary>
    /// Names of the Hangfire queues the server listens on (Startup: alpha, default, echo, foxtrot).
    /// </summary>
    public static class HangfireQueueName
    {
        public const string Default = "default";

        public const string Echo = "echo";
    }
}
