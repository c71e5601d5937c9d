namespace Shared.Security
{
    /// <summary>
    /// How a stored password was hashed. Its name is stored beside the hash (a user's HashScheme), so the
    /// matching <see cref="IAuthenticator"/> can be chosen at sign-in.
    /// </summary>
    public enum CredentialScheme
    {
        Default,
        DeprecatedDefault,
        MD5SaltedLocalPhocasiodized,
        MD5SaltedLocal,
        Original,
        Bcrypt,
        Bcrypt12,
        BCryptHash,
        Pbkdf2,
        Pbkdf2Sha256,
        Sha512x18000x64,
        Auth0Guid
    }
}
