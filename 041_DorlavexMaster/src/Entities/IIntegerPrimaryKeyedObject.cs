namespace Dorlavex.Master.Entities
{
    /// <summary>
    /// An entity whose key is a single integer ID.
    /// </summary>
    public interface IIntegerPrimaryKeyedObject
    {
        /// <summary>
        /// Gets the unique id of the enitity.
        /// </summary>
        int ID { get; }
    }
}
