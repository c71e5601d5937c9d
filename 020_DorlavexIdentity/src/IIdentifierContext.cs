namespace Dorlavex.Identity
{
    /// <summary>
    /// A store that resolves one kind of identifier between its ordinal and global forms, with and
    /// without the caller's authorisation being checked.
    /// </summary>
    public interface IIdentifierContext<TOrdinal, TGlobal>
        where TOrdinal : IOrdinalIdentifier<TOrdinal, TGlobal>
        where TGlobal : IGlobalIdentifier<TGlobal, TOrdinal>
    {
        TGlobal GetGlobalIdFromId(TOrdinal id);
        TOrdinal GetIdFromGlobalId(TGlobal globalId);
        TGlobal WithoutAuth_GetGlobalIdFromId(TOrdinal id);
        TOrdinal WithoutAuth_GetIdFromGlobalId(TGlobal globalId);
    }
}
