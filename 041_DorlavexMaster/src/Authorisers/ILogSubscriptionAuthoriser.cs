namespace Dorlavex.Master.Authorisers;

/// <summary>
/// Authoriser for Log Subscriptions.
/// </summary>
public interface ILogSubscriptionAuthoriser
{
    /// <summary>
    /// Authorise the admin rights for current user.
    /// </summary>
    void AuthoriseCanAdministerLogs();
}
