using System;

namespace Dorlavex.Master.Abstractions.HubNotifications
{
    /// <summary>
    /// The message pushed to the clients watching a connector run when the run writes more output.
    /// </summary>
    public class ConnectorRunNewOutputNotification
    {
        public int RunID { get; set; }

        /// <summary>The output written since the last message.</summary>
        public string NewOutput { get; set; }

        public DateTimeOffset Moment { get; set; }
    }
}
