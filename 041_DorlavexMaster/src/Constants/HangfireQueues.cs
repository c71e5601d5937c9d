namespace Dorlavex.Master.Constants
{
    /// <summary>
    /// This struct contains the strings of the Hangfire queue names.
    /// </summary>
    public struct HangfireQueues
    {
        /// <summary>
        /// Name of the "Alpha" queue. This queue is for running the database build recalculation jobs on server start.
        /// </summary>
        public const string ALPHA = "alpha";

        /// <summary>
        /// Name of the "Default" queue. This queue is for running BFP only.
        /// </summary>
        public const string DEFAULT = "default";

        /// <summary>
        /// Name of the "Echo" queue. This queue is for running the Basket Analysis Calculation Job.
        /// </summary>
        public const string ECHO = "echo";

        /// <summary>
        /// Name of the "Foxtrot" queue. This queue is for running won't fix jobs.
        /// </summary>
        /// <remarks>
        /// <para>These jobs are from customers and normally sitting in our backlog but their value has not been worth the time to fix. However, they are worth doing if some capacity is available.</para>
        /// </remarks>
        public const string FOXTROT = "foxtrot";
    }
}
