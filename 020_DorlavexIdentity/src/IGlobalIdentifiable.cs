namespace Dorlavex.Identity
{
    /// <summary>
    /// A value object that a global identifier can stand for; TValue is the value it wraps (an int
    /// database id for the types the lookup converts).
    /// </summary>
    public interface IGlobalIdentifiable<TSelf, TValue>
        where TSelf : IGlobalIdentifiable<TSelf, TValue>
    {
        TValue Value { get; }
    }
}
