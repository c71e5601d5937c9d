/*
 * Anything that exposes an integer ID, such as IdContainer.
 */
namespace Shared.Models
{
    public interface IIdentifiable
    {
        int ID { get; }
    }
}
