using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.CRM;
using Dorlavex.CRM.Models;

namespace Dorlavex.Tests.CRM
{
    /// <summary>
    /// Users and contexts for the CRM tests. The contexts are given no database: every rule tested
    /// here decides before the CRM opens a connection.
    /// </summary>
    internal static class CRMTestUsers
    {
        public static CRMUser User(int id = 7, string team = null, string territory = null, string restriction = null, bool licence = true, params string[] settings)
        {
            return new CRMUser
            {
                ID = id,
                Username = "user" + id,
                Team = team,
                Territory = territory,
                CRMRestriction = restriction,
                CRMLicence = licence,
                ProfileSettings = settings.ToDictionary(s => s, s => true)
            };
        }

        public static CRMUser SuperUser() => new CRMUser { ID = 1, Username = "dorlavex", ProfileSettings = new Dictionary<string, bool>() };

        public static CRMContext Context(CRMUser user, bool skipInitialAuth = false)
        {
            return new CRMContext(null, user, new Lazy<IEnumerable<CRMOwner>>(() => new List<CRMOwner>()), skipInitialAuth);
        }
    }
}
