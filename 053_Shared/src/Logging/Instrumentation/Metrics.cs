using System.Diagnostics.Metrics;

namespace Shared.Logging.Instrumentation
{
    /// <summary>
    /// Job metrics: how many jobs are in each state (an up/down counter tagged with the job type
    /// and status) and how long they take in seconds.
    /// </summary>
    public static class Metrics
    {
        public const string MeterName = "Dorlavex";

        public const string JobTypeKey = "job.type";
        public const string JobTypeHangfire = "hangfire";
        public const string JobTypeTpl = "tpl";

        public const string JobStatusKey = "job.status";
        public const string JobStatusStarted = "started";
        public const string JobStatusRunning = "running";
        public const string JobStatusCompleted = "completed";
        public const string JobStatusFailed = "failed";

        public static readonly Meter Meter = new Meter(MeterName);

        public static readonly UpDownCounter<int> JobCounter = Meter.CreateUpDownCounter<int>("jobs", "{job}", "Jobs by type and status.");

        public static readonly Histogram<int> JobHistogram = Meter.CreateHistogram<int>("job.duration", "s", "How long jobs take.");
    }
}
