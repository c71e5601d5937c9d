namespace Shared.App.Session
{
    /// <summary>
    /// Who and where the current request or job runs as.
    /// </summary>
    public interface ICurrentSession
    {
        string Subdomain { get; }
        string Username { get; }
        string SessionID { get; }
    }
}
