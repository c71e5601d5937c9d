namespace Dorlavex.Sync.Client.DataItems
{
    /// <summary>
    /// A delimited text file whose delimiter settings a parent directory item can set.
    /// </summary>
    public interface IDelimitedDataFile
    {
        bool AutodetectDelimiter { get; set; }

        string Delimiter { get; set; }

        bool IgnoreQuotes { get; set; }
    }
}
