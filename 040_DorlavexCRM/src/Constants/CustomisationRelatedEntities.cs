namespace Dorlavex.CRM.Constants
{
    /// <summary>
    /// The values of [CustomTable].[RelatedEntity]: the entity types a custom table can extend.
    /// </summary>
    public static class CustomisationRelatedEntities
    {
        public const string ACCOUNT = "Account";
        public const string ACTIVITY = "Activity";
        public const string CAMPAIGN = "Campaign";
        public const string CONTACT = "Contact";
        public const string LEAD = "Lead";
    }
}
