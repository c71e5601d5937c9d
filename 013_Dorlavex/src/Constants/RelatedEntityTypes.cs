namespace Dorlavex.Constants
{
    /// <summary>
    /// The CRM entity types a custom table can extend, as stored in [CustomTable].[RelatedEntity].
    /// </summary>
    public static class RelatedEntityTypes
    {
        public const string Account = "Account";
        public const string Activity = "Activity";
    }
}
