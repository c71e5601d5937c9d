using System.Data.SqlClient;

namespace Shared.Security
{
    /// <summary>
    /// The password check for a <see cref="CredentialScheme"/>. A scheme with no known stored form gets
    /// <see cref="RejectingAuthenticator"/>: it lets no password through.
    /// </summary>
    public class AuthenticatorFactory
    {
        public AuthenticatorFactory(SqlConnection sqlConnection)
        {
            SqlConnection = sqlConnection;
        }

        protected SqlConnection SqlConnection { get; }

        public IAuthenticator GetAuthenticator(CredentialScheme scheme)
        {
            switch (scheme)
            {
                case CredentialScheme.MD5SaltedLocalPhocasiodized:
                    return new MD5SaltedLocalHasher();
                case CredentialScheme.Bcrypt:
                case CredentialScheme.Bcrypt12:
                case CredentialScheme.BCryptHash:
                    return new BCryptHasher(12);
                default:
                    return new RejectingAuthenticator();
            }
        }
    }
}
