/*
 * Issues and checks password-reset and password-expiry tokens, keeping each token and its expiry
 * as per-user settings. Creating a token stores a random value under the token name and, under
 * that name with "Expiry" appended, a timestamp equal to now plus the lifespan. Lookup finds the
 * user by the token value and accepts the token only while the stored expiry is later than the
 * current time. Removal deletes both settings, and the clock can be injected for testing.
 */
using Dorlavex.Branding;
using Dorlavex.MultiLingual.LanguageResources;
using System;
using Shared.PasswordGenerator;
using System.Globalization;

namespace Dorlavex.Master.Contexts
{
    public class PasswordLoginFlowContext : IPasswordLoginFlowContext
    {
        /// <summary>
        /// The format has no time zone and only seconds precision, so stored expiries are
        /// meaningful only against the same clock that wrote them, UTC by default.
        /// </summary>
        private const string DateTimeParseString = "yyyyMMddHHmmss";
        private const string PasswordResetTokenName = "PasswordResetToken";
        private const string PasswordExpiredTokenName = "PasswordExpiredToken";
        private const string ExpirySuffix = "Expiry";

        public IBaseSettingContext Settings { get; private set; }
        public Func<DateTime> TimeProvider { get; private set; }

        public PasswordLoginFlowContext(IBaseSettingContext settings, Func<DateTime> timeProvider = null)
        {
            Settings = settings;
            TimeProvider = timeProvider ?? (() => { return DateTime.UtcNow; });
        }

        private string CreateOrUpdateGenericToken(int userID, string tokenName, TimeSpan lifespan)
        {
            // Each token is at least 32 characters long and contains no special characters.
            var newToken = PasswordGenerator.Build().MinLength(32).CustomerFacing(true).UseSpecialCharacters(false).Generate();
            Settings.SetUserValue(tokenName, userID, newToken.ToString(), false);
            var expiryName = tokenName + ExpirySuffix;
            // The expiry is written under the token name plus "Expiry", the same key that lookup
            // and removal build.
            Settings.SetUserValue(expiryName, userID, TimeProvider().Add(lifespan).ToString(DateTimeParseString), false);
            return newToken;
        }

        // Returns the userID if found
        private int? FindUserIDForGenericToken(string tokenName, string token)
        {
            // To make things easy, we write tokens and expiries into the settings
            var userID = Settings.FindUserIDBySettingValue(tokenName, token);
            if (userID.HasValue)
            {
                var tokenExpiryName = tokenName + ExpirySuffix;
                var expiresString = Settings.FindUserValue(tokenExpiryName, userID.Value);
                DateTime expiry;
                // A missing or unparsable expiry rejects the token, and so does an expiry equal to
                // now, because the comparison is strict.
                if (
                       expiresString != null
                    && DateTime.TryParseExact(expiresString, DateTimeParseString, null, DateTimeStyles.None, out expiry)
                    && expiry > TimeProvider()
                )
                {
                    return userID;
                }
            }

            return null;
        }

        #region PasswordResetToken
        /// <summary>
        /// An unknown token does nothing. A found token has both its value and its expiry removed,
        /// whether or not it has already expired.
        /// </summary>
        public void RemoveGenericToken(string tokenName, string token)
        {
            var match = Settings.FindUserIDBySettingValue(tokenName, token);
            if (!match.HasValue)
            {
                return;
            }

            var tokenExpiryName = tokenName + ExpirySuffix;
            Settings.RemoveUserSetting(tokenName, match.Value);
            Settings.RemoveUserSetting(tokenExpiryName, match.Value);
        }

        public bool IsPasswordResetTokenValid(string token)
        {
            var userID = FindUserIDForGenericToken(PasswordResetTokenName, token);
            return userID != null;
        }

        /// <summary>
        /// Same check as the overload above, but also returns the matched user ID, which is null
        /// when the token is invalid.
        /// </summary>
        public bool IsPasswordResetTokenValid(string token, out int? userID)
        {
            userID = FindUserIDForGenericToken(PasswordResetTokenName, token);
            return userID != null;
        }

        public void RemovePasswordResetToken(string token)
        {
            RemoveGenericToken(PasswordResetTokenName, token);
        }
        #endregion

        #region PasswordExpiryToken
        public string CreateOrUpdatePasswordExpiryToken(int userID, TimeSpan lifespan)
        {
            return CreateOrUpdateGenericToken(userID, PasswordExpiredTokenName, lifespan);
        }

        public string CreateOrUpdatePasswordResetToken(int userID, TimeSpan lifespan)
        {
            return CreateOrUpdateGenericToken(userID, PasswordResetTokenName, lifespan);
        }

        /// <summary>
        /// Uses the separate expiry-token setting names, so a reset token never validates here and
        /// an expiry token never validates as a reset token.
        /// </summary>
        public bool IsPasswordExpiryTokenValid(string token, out int? userID)
        {
            userID = FindUserIDForGenericToken(PasswordExpiredTokenName, token);
            return userID != null;
        }

        public void RemovePasswordExpiryToken(string token)
        {
            RemoveGenericToken(PasswordExpiredTokenName, token);
        }
        #endregion
    }
}
