namespace Dorlavex.Master.Entities
{
    /// <summary>
    /// Gives the current user both as the user that authorisation checks run against and as the identifier that settings
    /// and logs are keyed by; the two are the same user.
    /// </summary>
    public interface IUserProvider : IAuthorisationUserProvider, IUserIdentifierProvider
    {
    }
}
