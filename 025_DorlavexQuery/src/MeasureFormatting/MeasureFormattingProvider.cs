using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;

namespace Dorlavex.Query.MeasureFormatting
{
    /// <summary>
    /// Class that provides measure formats.
    /// </summary>
    internal class MeasureFormattingProvider : IMeasureFormattingProvider
    {
        /// <summary>
        /// The database and user set here scope every user-level format lookup made by this
        /// instance.
        /// </summary>
        private int DatabaseID { get; set; }
        private int UserID { get; set; }
        private IUserMeasureFormattingProvider UserMeasureFormattingProvider { get; set; }
        private MetadataLookupHelper MetadataLookupHelper { get; set; }

        /// <summary>
        /// Constructor with param.
        /// </summary>
        /// <param name="databaseID"></param>
        /// <param name="userID"></param>
        /// <param name="userMeasureFormattingProvider"></param>
        /// <param name="metadataLookupHelper"></param>
        public MeasureFormattingProvider(int databaseID, int userID, IUserMeasureFormattingProvider userMeasureFormattingProvider, MetadataLookupHelper metadataLookupHelper)
        {
            DatabaseID = databaseID;
            UserID = userID;
            UserMeasureFormattingProvider = userMeasureFormattingProvider;
            // The metadata helper supplies the database-wide format used when the user has none.
            MetadataLookupHelper = metadataLookupHelper;
        }
        /// <summary>
        /// Find for global measure in database.
        /// </summary>
        /// <param name="measure"></param>
        /// <returns></returns>
        private string FindForDatabase(string measure) => MetadataLookupHelper.GetMeasure(measure).Format;
        /// <summary>
        /// Find for user measure in database.
        /// </summary>
        /// <param name="measure"></param>
        /// <returns></returns>
        private string FindForUserDatabase(string measure) => UserMeasureFormattingProvider.CachedFindFormatStringForDatabaseUserMeasure(DatabaseID, UserID, measure);
        /// <summary>
        /// Find measure format for given database.
        /// </summary>
        /// <param name="measure"></param>
        /// <returns></returns>
        public string FindForUserDatabaseOrDefault(string measure) => FindForUserDatabase(measure) ?? FindForDatabase(measure);
    }
}
