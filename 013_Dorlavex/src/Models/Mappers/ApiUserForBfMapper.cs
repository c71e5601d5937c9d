/*
 * Copies an ApiUser into an ApiUserForBf by AutoMapper's member-name matching, building a new
 * mapper configuration on every call.
 */
using AutoMapper;
using Dorlavex.Models.API;

namespace Dorlavex.Models.Mappers
{
    public static class ApiUserForBfMapper
    {
        public static ApiUserForBf FromApiUser(ApiUser user)
        {
            return new MapperConfiguration(cfg => { cfg.CreateMap<ApiUser, ApiUserForBf>(); })
                .CreateMapper()
                .Map<ApiUserForBf>(user);
        }
    }
}
