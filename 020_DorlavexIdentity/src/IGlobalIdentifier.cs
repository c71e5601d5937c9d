namespace Dorlavex.Identity
{
    /// <summary>
    /// The global (Guid) form of an identifier, paired with its ordinal (int) form TOrdinal.
    /// </summary>
    public interface IGlobalIdentifier<TSelf, TOrdinal>
        where TSelf : IGlobalIdentifier<TSelf, TOrdinal>
    {
    }
}
