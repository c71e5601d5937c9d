namespace Dorlavex.Master;

/// <summary>
///     When using AWS SSO with a specific profile on the generic security integration account
///     this enables all resources to be found as they are deployed here by the respective services.
/// </summary>
public static class AppDirectives
{
    /// <summary>
    /// Fixed to false, so the integration profile is never selected from here.
    /// </summary>
    public static bool UseIntegrationAwsProfile => false;
}
