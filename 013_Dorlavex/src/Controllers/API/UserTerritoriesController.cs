/*
 * Serves a GET endpoint that lists every distinct, non-blank territory name found on users, in
 * sorted order, each wrapped in a name-only DTO.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/user-territories")]
    public class UserTerritoriesController : LegacyBaseApiController
    {
        [LegacyExceptionFilter]
        [Route("")]
        public IEnumerable<UserTerritoryDTO> GetUserTerritories()
        {
            // Distinct runs before ToList, so the blank check and the sort act on the materialised
            // list of unique values, and a null territory is dropped there.
            return master.Users.Select(u => u.Territory).Distinct().ToList().Where(tn => !string.IsNullOrWhiteSpace(tn)).OrderBy(tn => tn).Select(tn => new UserTerritoryDTO { Name = tn });
        }
    }

    public class UserTerritoryDTO
    {
        public string Name { get; set; }
    }
}
