/*
 * Serves a GET endpoint that lists every distinct, non-blank team name found on users, in sorted
 * order, each wrapped in a name-only DTO.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Dorlavex.Models.Master;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/user-teams")]
    public class UserTeamsController : LegacyBaseApiController
    {
        [LegacyExceptionFilter]
        [Route("")]
        public IEnumerable<UserTeamDTO> GetUserTeams()
        {
            // Distinct runs before ToList, so the blank check and the sort act on the materialised
            // list of unique values, and a null team is dropped there.
            return master.Users.Select(u => u.Team).Distinct().ToList().Where(gn => !string.IsNullOrWhiteSpace(gn)).OrderBy(gn => gn).Select(gn => new UserTeamDTO { Name = gn });
        }
    }

    public class UserTeamDTO
    {
        public string Name { get; set; }
    }
}
