namespace Shared.Security
{
    /// <summary>The check for a scheme whose stored form is not known: no password passes.</summary>
    public class RejectingAuthenticator : IAuthenticator
    {
        public bool Authenticate(IPasswordDetails details, string password) => false;
    }
}
