/*
 * Read-only ID and code text of a custom action.
 */
namespace Dorlavex.Master.Models
{
    public interface ICustomAction
    {
        int ID { get; }

        string Code { get; }
    }
}
