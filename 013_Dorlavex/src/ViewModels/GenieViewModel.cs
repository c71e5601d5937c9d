/*
 * Carries Genie page markup and organisation details, and decides whether Genie is enabled.
 */
using System;

namespace Dorlavex.ViewModels
{
	public class GenieViewModel
	{
		public string Body { get; set; }
		public string Head { get; set; }
		public string Subdomain { get; set; }
		public string OrganisationName { get; set; }

		/// <summary>
		/// Comparison is case-insensitive. A global "true" enables Genie for everyone, and a global
		/// "user" defers to the user's own "true". Anything else, null included, gives false. For
		/// example, global "User" with user "TRUE" is enabled.
		/// </summary>
		public static bool IsGenieEnabled(string globalGenieSetting, string currentUserGenieSetting)
		{
			var globalGenieSettingTrue = !string.IsNullOrEmpty(globalGenieSetting) && globalGenieSetting.ToLower() == "true";
			var globalGenieSettingIsUser = !string.IsNullOrEmpty(globalGenieSetting) && globalGenieSetting.ToLower() == "user";
			var currentUserGenieSettingTrue = !string.IsNullOrEmpty(currentUserGenieSetting) &&
			                                  currentUserGenieSetting.ToLower() == "true";
			if (globalGenieSettingTrue)
			{
				return true;
			}

			if (globalGenieSettingIsUser && currentUserGenieSettingTrue)
			{
				return true;
			}

			return false;
		}
	}
}
