namespace Dorlavex
{
    /// <summary>
    /// Constants the web application's controllers name in their attributes.
    /// </summary>
    public static class ApplicationConstants
    {
        public const string CONTENT_TYPE_JSON = Constants.MediaTypeNames.Json;
    }
}
