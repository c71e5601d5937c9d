namespace Shared.Enums
{
    /// <summary>
    /// The kinds of record a report names. Only the kinds the code names are listed.
    /// </summary>
    public enum EntityType
    {
        Account
    }
}
