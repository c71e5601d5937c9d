/*
 * Immutable positional record that bundles the three nested setting records with the public URL
 * and environment name.
 */
namespace ConsoleCore.Configuration
{
    public record ConsoleConfiguration(
        DnsConfiguration Dns,
        HubSpotConfiguration HubSpot,
        FeedbackConfiguration Feedback,
        string PublicUrl,
        string Environment
    );
}
