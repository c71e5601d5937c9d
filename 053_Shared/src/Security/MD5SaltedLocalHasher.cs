using System.Text;
using Shared.Hashing;

namespace Shared.Security
{
    /// <summary>
    /// The master database's first stored form: the lowercase hex MD5 of the password followed by the fixed
    /// local salt "iodised" (as the master script seeds it: HASHBYTES('MD5', password + 'iodised')). No salt is stored.
    /// </summary>
    public class MD5SaltedLocalHasher : ICredentialHasher, IAuthenticator
    {
        public const string LOCAL_SALT = "iodised";

        public (string hashedPassword, string salt) Hash(string password)
        {
            return (MD5Utilities.CalcMd5FromByteArray(Encoding.ASCII.GetBytes((password ?? string.Empty) + LOCAL_SALT)), null);
        }

        public bool Authenticate(IPasswordDetails details, string password)
        {
            if (details?.HashedPassword == null || password == null)
                return false;

            return string.Equals(details.HashedPassword.Trim(), Hash(password).hashedPassword, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
