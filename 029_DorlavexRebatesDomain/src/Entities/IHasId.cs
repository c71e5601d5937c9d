namespace Dorlavex.Rebates.Domain.Entities
{
    /// <summary>
    /// An input or entity that carries the id of the item it concerns, so a failure can be
    /// reported against that id.
    /// </summary>
    public interface IHasId
    {
        int Id { get; }
    }
}
