namespace Dorlavex.Controllers
{
    /// <summary>
    /// The legacy sync API's reply to a call that succeeded with data (for example a list of
    /// file names).
    /// </summary>
    public class DataResult<T>
    {
        public DataResult(T data)
        {
            Data = data;
        }

        public bool Success { get; } = true;

        public T Data { get; }
    }
}
