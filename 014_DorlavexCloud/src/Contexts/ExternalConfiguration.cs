/*
 * A plain record of five settable string settings for external configuration; it carries data only
 * and has no logic.
 */
using Shared.Helpers;
using System.Text.Json;

namespace Dorlavex.Cloud.Contexts;

public record ExternalConfiguration
{
    public string HubId { get; set; }
    public string HostedZoneId { get; set; }
    public string LoadBalancerDomain { get; set; }
    public string RoleArn { get; set; }
    public string Region { get; set; }
}
