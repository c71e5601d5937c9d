namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Validation message codes shared by the rebates models (the web client translates them).
    /// </summary>
    public static class CommonErrorMessages
    {
        public const string NOT_UNIQUE = "NOT_UNIQUE";
    }
}
