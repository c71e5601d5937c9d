/*
 * Supplies one sample ApiUserDatabase as Swashbuckle example data, linking user 1 to database 2
 * with default period 3.
 */
using Dorlavex.Models.API;
using Swashbuckle.Examples;

namespace Dorlavex.Models.Swagger
{
    public class ApiUserDatabaseExample : IExamplesProvider
    {
        public object GetExamples() => new ApiUserDatabase
        {
            UserID = 1,
            DatabaseID = 2,
            DefaultPeriodID = 3,
            RestrictionXml = "<Restriction XML>",
        };
    }
}
