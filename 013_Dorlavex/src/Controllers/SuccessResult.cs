namespace Dorlavex.Controllers
{
    /// <summary>
    /// The legacy sync API's reply to a call that succeeded and returns nothing.
    /// </summary>
    public class SuccessResult
    {
        public bool Success { get; } = true;
    }
}
