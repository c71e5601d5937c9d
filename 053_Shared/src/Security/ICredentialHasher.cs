namespace Shared.Security
{
    /// <summary>Hashes a password under one <see cref="CredentialScheme"/>.</summary>
    public interface ICredentialHasher
    {
        (string hashedPassword, string salt) Hash(string password);
    }
}
