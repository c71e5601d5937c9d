namespace Shared.Threading
{
    /// <summary>
    /// Checked by long-running work; throws when the work should stop.
    /// </summary>
    public interface ICancellationToken
    {
        void ThrowIfCancellationRequested();
    }
}
