namespace Dorlavex.Identity
{
    /// <summary>
    /// The form an identifier is written in.
    /// </summary>
    public enum Format
    {
        Ordinal,
        Global
    }
}
