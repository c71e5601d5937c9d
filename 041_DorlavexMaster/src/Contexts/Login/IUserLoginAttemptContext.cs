/*
 * Tracks login attempts per Username: trying, failing, resetting and clearing expired attempts. A
 * failure returns the next allowed attempt time and the number of remaining attempts.
 */
using System;
using Dorlavex.Master.Values;

namespace Dorlavex.Master.Contexts.Login
{
	public interface IUserLoginAttemptContext
	{
		void ResetLoginAttempts(Username username);

		LoginAttempt TryLoginAttempt(Username username);

		(DateTimeOffset nextAllowedAttemptTime, int remainingLoginAttempts) FailLoginAttempt(Username username);

		void ClearExpiredAttempts();
	}
}
