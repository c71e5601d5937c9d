/*
 * Holds four string DNS settings as one immutable positional record with value equality.
 */
namespace ConsoleCore.Configuration
{
    public record DnsConfiguration(
        string HostedZoneId,
        string LoadBalancerDomain,
        string RoleArn,
        string Region
    );
}
