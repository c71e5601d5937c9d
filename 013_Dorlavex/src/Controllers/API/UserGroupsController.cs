/*
 * Lists every distinct, non-blank user group name, sorted alphabetically, as DTOs.
 */
using Dorlavex.Master;
using Dorlavex.Models.Master;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    public class UserGroupDTO
    {
        public string Name { get; set; }
    }

    [RoutePrefix("api/user-groups")]
    public class UserGroupsController : LegacyBaseApiController
    {
        [LegacyExceptionFilter]
        [Route("")]
        public IEnumerable<UserGroupDTO> GetUserGroups()
        {
            // `Distinct` runs in the query before `ToList`. The blank-name filter and the ordering
            // then run in memory, so null, empty and whitespace-only names are dropped after
            // de-duplication.
            return master.Users
                .Select(u => u.GroupName)
                .Distinct()
                .ToList()
                .Where(gn => !String.IsNullOrWhiteSpace(gn))
                .OrderBy(gn => gn)
                .Select(gn => new UserGroupDTO { Name = gn });
        }
    }
}
