/*
 * Marks a command that carries an item's ID.
 */
namespace Dorlavex.Sync.Processing.Item
{
    public interface ICommandWithItemID
    {
        int ItemID { get; }
    }
}
