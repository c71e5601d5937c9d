namespace Dorlavex.Constants
{
    /// <summary>
    /// Security-related names and the OWIN pipeline keys.
    /// </summary>
    public static class Security
    {
        /// <summary>
        /// Authentication type name given to external sessions.
        /// </summary>
        public const string EXTERNAL_AUTHENTICATION_TYPE = "Anonymous";
        public const string REFERER_ENTITY_PIPELINE_ITEM_NAME = "RefererEntity";
        public const string REFERER_EXTERNAL_ID_PIPELINE_ITEM_NAME = "RefererExternalID";
    }
}
