using System.Threading.Tasks;

namespace Dorlavex.Master.Contexts.Login
{
    public static class LoginAttemptMatchExtensions
    {
        /// <summary>
		/// Matches the specified functions against the union case contained within the task asynchronously.
		/// The correct function will be invoked to produce the match result.
		/// </summary>
		/// <typeparam name="TMatchOutput">Return type of the match functions.</typeparam>
		/// <param name="allowed">Function to execute when the union case is a Allowed.</param>
		/// <param name="denied">Function to execute when the union case is a Denied.</param>
		/// <returns>Returns the result of the function executed against the union case.</returns>
        public static async Task<TMatchOutput> MatchAsync<TMatchOutput>(this Task<LoginAttempt> unionTask, 
            System.Func<LoginAttempt.Allowed, TMatchOutput> allowed, 
            System.Func<LoginAttempt.Denied, TMatchOutput> denied)
        {
            // Awaiting without the captured context means the match function may run on a pool
            // thread.
            var union = await unionTask.ConfigureAwait(continueOnCapturedContext: false);
            return union.Match(allowed, denied);
        }

        /// <summary>
		/// Matches the specified functions against the union case contained within the task asynchronously.
		/// The correct function will be invoked to produce the match result.
		/// </summary>
		/// <typeparam name="TMatchOutput">Return type of the match functions.</typeparam>
		/// <param name="allowed">Function to execute when the union case is a Allowed.</param>
		/// <param name="denied">Function to execute when the union case is a Denied.</param>
		/// <returns>Returns the result of the function executed against the union case.</returns>
        public static async ValueTask<TMatchOutput> MatchAsync<TMatchOutput>(this ValueTask<LoginAttempt> unionTask, 
            System.Func<LoginAttempt.Allowed, TMatchOutput> allowed, 
            System.Func<LoginAttempt.Denied, TMatchOutput> denied)
        {
            // A ValueTask must be awaited only once; this awaits it and then matches on the
            // result.
            var union = await unionTask.ConfigureAwait(continueOnCapturedContext: false);
            return union.Match(allowed, denied);
        }
    }
}
