using System;
using System.Data.SqlClient;

namespace Shared.Security
{
    /// <summary>
    /// The hasher for a <see cref="CredentialScheme"/>. The connection is kept for schemes hashed by the server.
    /// Schemes whose stored form is not known here (Sha512x18000x64, Pbkdf2Sha256, Pbkdf2, Original, Default,
    /// DeprecatedDefault, Auth0Guid) are refused rather than guessed.
    /// </summary>
    public class CredentialHasherFactory
    {
        public CredentialHasherFactory(SqlConnection sqlConnection)
        {
            SqlConnection = sqlConnection;
        }

        protected SqlConnection SqlConnection { get; }

        public ICredentialHasher GetHasher(CredentialScheme scheme)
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
                    throw new NotSupportedException($"Credential scheme {scheme} is not supported.");
            }
        }
    }
}
