/*
 * Database with an ID plus a separate name and display name.
 */
namespace Dorlavex.Master.Models
{
    public interface IDatabaseModel
    {
        int ID { get; set; }
        string Name { get; set; }
        string DisplayName { get; set; }
    }
}
