namespace Dorlavex.Controllers
{
    /// <summary>
    /// The legacy sync API's reply to a call that succeeded with a single value.
    /// </summary>
    public class ValueResult<T>
    {
        public ValueResult(T value)
        {
            Value = value;
        }

        public bool Success { get; } = true;

        public T Value { get; }
    }
}
