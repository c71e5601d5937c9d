/*
 * Reads a user's saved default view for one database. All settings for the user are fetched
 * through an ID built with FromBypassAuth. The UserDefaultView entry for the requested database is
 * picked, and its value is returned as a string.
 */
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Values;
using Shared.CQS;
using System.Linq;

namespace Dorlavex.Controllers.Handlers
{
    public class GetFavouriteIDForDefaultViewFromSettingQuery : IQuery<string>
    {
        internal int UserID { get; set; }
        internal int DatabaseID { get; set; }
    }

    // loads the default favourite setting for a user/database combination
    internal class GetFavouriteIDForDefaultViewFromSetting : IQueryHandler<GetFavouriteIDForDefaultViewFromSettingQuery, string>
    {
        public GetFavouriteIDForDefaultViewFromSetting(
            IUserSettingRepository userSettingRepository)
        {
            UserSettingRepository = userSettingRepository;
        }

        private IUserSettingRepository UserSettingRepository { get; }
        public string Handle(GetFavouriteIDForDefaultViewFromSettingQuery query)
        {
            var settings = UserSettingRepository.GetAllSettingsForUser(AdministrableUserId.FromBypassAuth(query.UserID));

            // SingleOrDefault throws if two UserDefaultView settings match the same database; no
            // match gives null.
            var defaultFavouriteIDForUserAndDatabase = settings.SingleOrDefault(setting => setting.Name == "UserDefaultView" && setting.DatabaseID.Equals(query.DatabaseID));

            // Null when no setting exists. GetQuery treats null or empty as a request for the
            // database's default query.
            return defaultFavouriteIDForUserAndDatabase?.Value;
        }
    }
}
