namespace Shared.App
{
    /// <summary>
    /// Whether the application runs as the multi-organisation cloud service (rather than on premises).
    /// </summary>
    public interface IIsCloudy
    {
        bool Is { get; }
    }
}
