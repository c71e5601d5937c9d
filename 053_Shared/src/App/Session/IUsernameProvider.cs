namespace Shared.App.Session
{
    /// <summary>
    /// The name of the user of the current session, or null when there is none.
    /// </summary>
    public interface IUsernameProvider
    {
        string Username { get; }
    }
}
