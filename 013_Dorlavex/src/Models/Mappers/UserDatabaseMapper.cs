/*
 * Builds the view model for a user's database entry. The shared helper fills the fields from the
 * underlying master database, and user-specific settings such as the default period, sequence and
 * modification time are then laid over them.
 */
using Dorlavex.Cache;
using Dorlavex.Models.Master;
using Dorlavex.Models.WebApi;

namespace Dorlavex.Models.Mappers
{
    public class UserDatabaseMapper : IUserDatabaseMapper
    {
        private readonly IDatabaseMapperHelper _databaseMapperHelper;

        public UserDatabaseMapper(IDatabaseMapperHelper databaseMapperHelper)
        {
            _databaseMapperHelper = databaseMapperHelper;
        }

        public UserDatabaseViewModel UserDatabaseToViewModel(UserDatabase database, ICache cache, bool isDesigned)
        {
            var result = new UserDatabaseViewModel();
            // No metadata flag is passed, so the helper's default for that parameter applies.
            _databaseMapperHelper.PopulateViewModelFromMasterDatabaseAndMetadata(result, database.Database, cache, isDesigned);
            // With no default period, the name is null.
            result.DefaultPeriod = database.DefaultPeriod?.Name;
            result.DefaultPeriodID = database.DefaultPeriodID;
            result.Sequence = database.Sequence;
            result.ModifiedOn = database.ModifiedOn;
            // Set after the helper runs, so it replaces any name the helper wrote. A non-blank
            // sub-database wins: SubDatabase "Q1" over database "Sales" gives "Q1", while a blank
            // one gives "Sales".
            result.Name = !string.IsNullOrWhiteSpace(database.SubDatabase)
                ? database.SubDatabase
                : database.Database.Name;

            return result;
        }
    }
}
