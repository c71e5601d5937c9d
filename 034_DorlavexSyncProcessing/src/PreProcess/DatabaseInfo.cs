/*
 * Immutable pair of a database's numeric ID and name, set once at construction.
 */
namespace Dorlavex.Sync.Processing.PreProcess
{
    public class DatabaseInfo
    {
        public DatabaseInfo(int id, string name)
        {
            ID = id;
            Name = name;
        }

        public int ID { get; }
        public string Name { get; }
    }
}
