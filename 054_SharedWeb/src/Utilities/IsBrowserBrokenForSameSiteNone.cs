/*
 * Uses UAParser to detect, from a user-agent string, clients that mishandle cookies marked
 * SameSite=None, so callers can treat those clients differently. Null or empty user agents count
 * as not broken.
 */
using System.Collections.Generic;
using UAParser;

namespace Shared.Web.Utilities
{
    public static class IsBrowserBrokenForSameSiteNone
    {
        public static bool CheckUserAgent(string userAgent)
        {
            return DisallowsSameSiteNone(userAgent);
        }

        private static bool DisallowsSameSiteNone(string userAgent)
        {
            if (string.IsNullOrEmpty(userAgent))
            {
                return false;
            }

            var parsedUserAgent = Parser.GetDefault().Parse(userAgent);
            return IsBrokenSafariVersion(parsedUserAgent) || IsBrokenChromeVersion(parsedUserAgent);
        }

        private static bool IsBrokenChromeVersion(ClientInfo clientInfo)
        {
            // The major version must parse as an integer and fall between 51 and 66 inclusive; a
            // major version of 67 returns false.
            return ChromeFamilyNames.Contains(clientInfo.UA.Family) &&
                   int.TryParse(clientInfo.UA.Major, out var majorVersion) &&
                   majorVersion >= 51 &&
                   majorVersion <= 66;
        }

        private static bool IsBrokenSafariVersion(ClientInfo clientInfo)
        {
            // https://www.chromium.org/updates/same-site/incompatible-clients#OS_X_-_All_browsers_using_NSURLSession

            // Safari
            if (clientInfo.UA.Family == "Mobile Safari")
            {
                // For this browser family the method returns here, so the OS check below never
                // applies to it. Only major version 11 matches, and it is compared as a string.
                return clientInfo.UA.Major == "11";
            }

            // Other apps using NSURLSession on iOS to perform HTTP(S) networking
            return clientInfo.OS.Family == "iOS" &&
                   clientInfo.OS.Major == "12";
        }

        private static readonly ISet<string> ChromeFamilyNames = new HashSet<string>
        {
            "Chrome",
            "Chromium"
        };
    }
}
