/*
 * Plain data holder describing a channel: its name, repository, support link and default branch
 * name.
 */
#nullable enable

using System;

namespace Dorlavex.Master.Models
{
    public class DorlavexConnectChannel
    {
        public string? Name { get; set; }
        public string? Repo { get; set; }
        public Uri? SupportUri { get; set; }
        public string? DefaultBranch { get; set; }
    }
}
