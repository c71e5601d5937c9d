namespace Dorlavex.Sync.DataLoad.Item
{
    /// <summary>
    /// SQL to run before the rows of a part are loaded.
    /// </summary>
    public interface IBeforePartLoadQueryGenerator
    {
        string Generate(int partIndex);
    }
}
