/*
 * Signs users in through AuthenticatorFactory and stores passwords through
 * CredentialHasherFactory, each chosen by CredentialScheme, against EFUser rows that hold the
 * hash, salt and scheme name.
 */
using Dorlavex.Master.Entities;
using Shared.Security;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// Sign-in against stored passwords: the master script's seeded hash, re-stored bcrypt hashes, and schemes whose form is not known.
    /// </summary>
    public class PasswordSchemeTests
    {
        // LOWER(CONVERT(nvarchar(32), HASHBYTES('MD5', 'dorlavex' + 'iodised'), 2)), as the master script seeds the super user.
        private const string SEEDED_DORLAVEX_HASH = "7e0b97018bc09e937461992ee2dae4d6";

        [Theory]
        [InlineData("dorlavex", true)]
        [InlineData("Dorlavex", false)]
        [InlineData("", false)]
        public void Seeded_super_user_signs_in_with_its_password_only(string password, bool expected)
        {
            // HashScheme is empty, as in the seeded row; the test chooses the authenticator
            // itself.
            var user = new EFUser { HashedPassword = SEEDED_DORLAVEX_HASH, HashScheme = "" };

            var authenticator = new AuthenticatorFactory(null).GetAuthenticator(CredentialScheme.MD5SaltedLocalPhocasiodized);

            // Only the exact password passes: a change of case or an empty password fails.
            Assert.Equal(expected, authenticator.Authenticate(user, password));
        }

        [Fact]
        public void Bcrypt12_hash_is_stored_with_its_salt_and_checks_back()
        {
            // The hasher returns the hash and the salt it used, and both are stored on the user
            // for the authenticator to read.
            var (hash, salt) = new CredentialHasherFactory(null).GetHasher(CredentialScheme.Bcrypt12).Hash("S3cret!pw");
            var user = new EFUser { HashedPassword = hash, Salt = salt, HashScheme = CredentialScheme.Bcrypt12.ToString() };
            var authenticator = new AuthenticatorFactory(null).GetAuthenticator(CredentialScheme.Bcrypt12);

            // '$2' is the bcrypt hash prefix.
            Assert.StartsWith("$2", hash);
            Assert.True(authenticator.Authenticate(user, "S3cret!pw"));
            Assert.False(authenticator.Authenticate(user, "s3cret!pw"));
            // The bcrypt authenticator refuses the MD5 seeded hash even with the right password.
            Assert.False(new AuthenticatorFactory(null).GetAuthenticator(CredentialScheme.Bcrypt12)
                .Authenticate(new EFUser { HashedPassword = SEEDED_DORLAVEX_HASH }, "dorlavex"));
        }

        [Theory]
        [InlineData(CredentialScheme.DeprecatedDefault)]
        [InlineData(CredentialScheme.MD5SaltedLocal)]
        [InlineData(CredentialScheme.Sha512x18000x64)]
        public void Unknown_stored_forms_let_no_password_through(CredentialScheme scheme)
        {
            var user = new EFUser { HashedPassword = SEEDED_DORLAVEX_HASH };

            Assert.False(new AuthenticatorFactory(null).GetAuthenticator(scheme).Authenticate(user, "dorlavex"));
            // These schemes can still be named for authentication, where they refuse every
            // password, but they have no hasher, so no new password can be stored with them.
            Assert.Throws<System.NotSupportedException>(() => new CredentialHasherFactory(null).GetHasher(scheme));
        }
    }
}
