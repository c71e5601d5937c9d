/*
 * Declares password expiry and reset tokens: each is created or updated for a user id with a
 * lifespan, validated, optionally yielding a nullable user id, and removed.
 */
using System;

namespace Dorlavex.Master.Contexts
{
    public interface IPasswordLoginFlowContext
    {
        bool IsPasswordExpiryTokenValid(string token, out int? userID);

        bool IsPasswordResetTokenValid( string token );
        bool IsPasswordResetTokenValid(string token, out int? userID);

        void RemovePasswordResetToken(string token);

        string CreateOrUpdatePasswordExpiryToken(int userID, TimeSpan lifespan);

        string CreateOrUpdatePasswordResetToken(int userID, TimeSpan lifespan);

        void RemovePasswordExpiryToken(string token);
    }
}
