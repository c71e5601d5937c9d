#nullable enable

using System;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Branch details; any member may be null.
    /// </summary>
    public class DorlavexConnectBranch
    {
        public string? Name { get; set; }

        /// <summary>
        /// The channel this branch originated from
        /// </summary>
        public string? ChannelName { get; set; }

        /// <summary>
        /// When the last non-empty commit or merge was made
        /// </summary>
        public DateTimeOffset UpdatedAt { get; set; }

        /// <summary>
        /// The last commit or merge made in this branch - if any
        /// </summary>
        public string? CommitHash { get; set; }

        /// <summary>
        /// Code and both schemas are strings, so they are not parsed here.
        /// </summary>
        public string? Code { get; set; }

        public string? ParameterSchema { get; set; }
        public string? ConfigurationSchema { get; set; }
    }
}
