/*
 * Maps a user database, with a cache and a designed flag, to a UserDatabaseViewModel.
 */
using Dorlavex.Cache;
using Dorlavex.Models.Master;
using Dorlavex.Models.WebApi;

namespace Dorlavex.Models.Mappers
{
    public interface IUserDatabaseMapper
    {
        UserDatabaseViewModel UserDatabaseToViewModel(UserDatabase database, ICache cache, bool isDesigned);
    }
}
