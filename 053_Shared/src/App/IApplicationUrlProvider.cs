namespace Shared.App
{
    /// <summary>
    /// The address users reach the application at (used in links sent by email).
    /// </summary>
    public interface IApplicationUrlProvider
    {
        string ApplicationUrl { get; }
    }
}
