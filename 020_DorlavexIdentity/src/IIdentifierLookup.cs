namespace Dorlavex.Identity
{
    /// <summary>
    /// Converts one kind of identifier between its ordinal and global forms.
    /// </summary>
    public interface IIdentifierLookup<TOrdinal, TGlobal>
        where TOrdinal : IOrdinalIdentifier<TOrdinal, TGlobal>
        where TGlobal : IGlobalIdentifier<TGlobal, TOrdinal>
    {
        TOrdinal GlobalToOrdinal(TGlobal global);
        TGlobal OrdinalToGlobal(TOrdinal ordinal);
    }
}
