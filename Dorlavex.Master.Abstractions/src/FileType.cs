namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// The kind of file an uploaded item part arrives as. Binary parts are stored as sent; the
    /// others arrive zipped and are unpacked on storing.
    /// </summary>
    public enum FileType
    {
        Undefined,
        Unknown,
        Binary,
        Psv,
        Csv,
        Data,
        OpenBin
    }
}
