/*
 * Loads and saves data sources and single items as files, and records the last used file path.
 */
namespace Dorlavex.Sync.Client
{
    public interface IDataSourceFileIO
    {
        string GetLastUsedFilePath();

        IDataSource LoadFromXmlFile(string filePath);

        void SaveItem(DataItem inMemoryItem, string dataSourceFilePath);

        void SaveRealTimeInformationToFile(IDataSource dataSource);

        void SaveToFile(IDataSource dataSource);

        void SetLastUsedFilePath(string filePath);
    }
}
