namespace Shared.App.Session
{
    /// <summary>
    /// A username given up front, for work that runs outside a web request (jobs, consoles).
    /// </summary>
    public class ExplicitUsernameProvider : IUsernameProvider
    {
        public ExplicitUsernameProvider(string username)
        {
            Username = username;
        }

        public string Username { get; }
    }
}
