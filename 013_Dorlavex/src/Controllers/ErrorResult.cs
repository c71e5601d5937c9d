namespace Dorlavex.Controllers
{
    /// <summary>
    /// The legacy sync API's reply to a call that failed, carrying what to show for it.
    /// </summary>
    public class ErrorResult<T>
    {
        public ErrorResult(T error)
        {
            Error = error;
        }

        public bool Success { get; } = false;

        public T Error { get; }
    }
}
