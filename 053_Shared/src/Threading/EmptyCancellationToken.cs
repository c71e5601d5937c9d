/*
 * One shared token whose check does nothing, passed to work that takes an ICancellationToken but
 * need not stop.
 */
namespace Shared.Threading
{
    /// <summary>
    /// A token that never cancels.
    /// </summary>
    public sealed class EmptyCancellationToken : ICancellationToken
    {
        private static readonly EmptyCancellationToken s_instance = new EmptyCancellationToken();

        /// <summary>
        /// Private, so the single instance from GetInstance is the only one.
        /// </summary>
        private EmptyCancellationToken()
        {
        }

        public static EmptyCancellationToken GetInstance() => s_instance;

        public void ThrowIfCancellationRequested()
        {
        }
    }
}
