namespace Dorlavex.Controllers
{
    /// <summary>
    /// The reply to a custom action run from the export panel that completed.
    /// </summary>
    public class CustomActionRunCompleteJson
    {
        public bool Valid { get; } = true;
    }
}
