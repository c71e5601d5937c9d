namespace Dorlavex.Cloud.Constants
{
    /// <summary>
    /// Common text strings are declared here to keep them using the same value throughout the system.
    /// </summary>
    public static class CloudMessages
    {
        /// <summary>
        /// Message informing the user that a database with the given name doesn't exist on the given server
        /// </summary>
        public const string DATABASE_DOES_NOT_EXIST = nameof(DATABASE_DOES_NOT_EXIST);

        /// <summary>
        /// Message informing the user that a licence for the combination of [Organisation], [Profile] and [User] currently exists
        /// </summary>
        public const string DUPLICATE_LICENCE_ENTRY_EXISTS = nameof(DUPLICATE_LICENCE_ENTRY_EXISTS);

        /// <summary>
        /// Message informing the user that the URL specified was invalid
        /// </summary>
        public const string INVALID_URL = nameof(INVALID_URL);

        /// <summary>
        /// Message informing the user that an organisation's region cannot be changed. The value
        /// equals the constant's name via nameof, so renaming the constant also changes the key
        /// that callers receive.
        /// </summary>
        public const string ORGANISATION_REGION_CANNOT_BE_UPDATED = nameof(ORGANISATION_REGION_CANNOT_BE_UPDATED);

        /// <summary>
        /// Message informing the user that the Region and the Server must be the same
        /// </summary>
        public const string ORGANISATION_REGION_DOES_NOT_MATCH_SERVER_REGION = nameof(ORGANISATION_REGION_DOES_NOT_MATCH_SERVER_REGION);

        /// <summary>
        /// Message informing the user that a region cannot be deleted. Its value also comes from
        /// nameof.
        /// </summary>
        public const string REGION_CANNOT_BE_DELETED = nameof(REGION_CANNOT_BE_DELETED);

        /// <summary>
        /// Message informing the user that the Server can't be deleted because it has Organisations still attached to it
        /// </summary>
        public const string SERVER_CANNOT_BE_DELETED = nameof(SERVER_CANNOT_BE_DELETED);

        /// <summary>
        /// Message informing the user that the Server can't be found on the SQL Server
        /// </summary>
        public const string SERVER_NOT_FOUND = nameof(SERVER_NOT_FOUND);

        /// <summary>
        /// Message informing the user that a server's region cannot be changed.
        /// </summary>
        public const string SERVER_REGION_CANNOT_BE_UPDATED = nameof(SERVER_REGION_CANNOT_BE_UPDATED);

        /// <summary>
        /// Message informing the user that the Organisation can't be created because an Organisation already exists under the given URL
        /// </summary>
        public const string SOFTDELETED_ORG_ALREADY_EXISTS = nameof(SOFTDELETED_ORG_ALREADY_EXISTS);
    }
}
