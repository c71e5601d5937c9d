/*
 * Marks a type that carries a readable and writable integer DatabaseID.
 */
namespace Dorlavex.Master.BFP
{
    public interface IHasDatabaseID
    {
        int DatabaseID { get; set; }
    }
}
