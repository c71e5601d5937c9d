/*
 * Immutable positional record that wraps one hub ID string inside the console configuration.
 */
namespace ConsoleCore.Configuration
{
    public record HubSpotConfiguration(string HubId);
}
