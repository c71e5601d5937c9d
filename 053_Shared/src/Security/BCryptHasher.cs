namespace Shared.Security
{
    /// <summary>
    /// bcrypt with the given work factor (12 for <see cref="CredentialScheme.Bcrypt12"/>). The hash string holds its
    /// own salt and cost; the salt is also returned for the Salt column.
    /// </summary>
    public class BCryptHasher : ICredentialHasher, IAuthenticator
    {
        private readonly int _workFactor;

        public BCryptHasher(int workFactor = 12)
        {
            _workFactor = workFactor;
        }

        public (string hashedPassword, string salt) Hash(string password)
        {
            var salt = BCrypt.Net.BCrypt.GenerateSalt(_workFactor);
            return (BCrypt.Net.BCrypt.HashPassword(password, salt), salt);
        }

        public bool Authenticate(IPasswordDetails details, string password)
        {
            if (string.IsNullOrEmpty(details?.HashedPassword) || password == null)
                return false;

            try
            {
                return BCrypt.Net.BCrypt.Verify(password, details.HashedPassword.Trim());
            }
            catch (BCrypt.Net.SaltParseException)
            {
                // Not a bcrypt hash.
                return false;
            }
        }
    }
}
