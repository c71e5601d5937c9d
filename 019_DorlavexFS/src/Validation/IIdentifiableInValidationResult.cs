namespace Dorlavex.FS.Validation
{
    /// <summary>
    /// A model that names itself in validation messages (its identifier prefixes the message's property).
    /// </summary>
    public interface IIdentifiableInValidationResult
    {
        string GetIdentifier();
    }
}
