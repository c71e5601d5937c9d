using System;
using Dorlavex.Models.Helpers;

namespace Dorlavex.Models.API
{
	/// <summary>
	///     Handles the expiry (if any), for external IDs.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		///     Convert an <see cref="ApiExternalIDExpiry">expiry period</see> into an absolute UTC date and time.
		/// </summary>
		/// <returns>
		///     The UTC date and time that the link expires, if ever; otherwise <c>null</c>.
		/// </returns>
		/// <exception cref="ArgumentException">
		///     <paramref name="externalIDExpiry" /> represents an unknown expiry term.
		/// </exception>
		public static DateTime? ToDateTimeUtc(this ApiExternalIDExpiry externalIDExpiry) {
			// Each term is measured from the moment of the call, not from when the link was
			// created.
			switch (externalIDExpiry) {
				case ApiExternalIDExpiry.Never:
					return null;
				case ApiExternalIDExpiry.OneHour:
					return DateTime.UtcNow.AddHours(1);
				case ApiExternalIDExpiry.OneWeek:
					return DateTime.UtcNow.AddDays(7);
				case ApiExternalIDExpiry.OneMonth:
					// A calendar month, so the length varies; from 31 January it ends at the end
					// of February.
					return DateTime.UtcNow.AddMonths(1);
				default:
					// Values outside the defined members, such as an integer cast to the enum, end
					// here.
					throw new ArgumentException($"Unknown external link expiry: ${externalIDExpiry}");
			}
		}
	}
}
