namespace Dorlavex.Identity
{
    /// <summary>
    /// The ordinal (int) form of an identifier, paired with its global (Guid) form TGlobal.
    /// </summary>
    public interface IOrdinalIdentifier<TSelf, TGlobal>
        where TSelf : IOrdinalIdentifier<TSelf, TGlobal>
    {
    }
}
