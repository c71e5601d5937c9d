namespace Shared.Security
{
    /// <summary>Checks a password against a stored hash of one <see cref="CredentialScheme"/>.</summary>
    public interface IAuthenticator
    {
        bool Authenticate(IPasswordDetails details, string password);
    }
}
