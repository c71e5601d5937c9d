/*
 * Supplies two ApiUserDatabase records for the same user as Swashbuckle example data, showing one
 * user linked to several databases.
 */
using Dorlavex.Models.API;
using Swashbuckle.Examples;
using System.Collections.Generic;

namespace Dorlavex.Models.Swagger
{
    public class ApiUserDatabaseExampleMultiple : IExamplesProvider
    {
        public object GetExamples() => new List<ApiUserDatabase>
        {
            new ApiUserDatabase
            {
                // The first entry matches ApiUserDatabaseExample; the second changes only
                // DatabaseID and DefaultPeriodID.
                UserID = 1,
                DatabaseID = 2,
                DefaultPeriodID = 3,
                RestrictionXml = "<Restriction XML>",
            },
            new ApiUserDatabase
            {
                UserID = 1,
                DatabaseID = 3,
                DefaultPeriodID = 4,
                RestrictionXml = "<Restriction XML>",
            },
        };
    }
}
