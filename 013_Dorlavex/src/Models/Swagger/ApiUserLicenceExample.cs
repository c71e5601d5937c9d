/*
 * Supplies one sample ApiUserLicence as Swashbuckle example data, matching the licence fields of
 * the ApiUserExample user.
 */
using Dorlavex.Models.API;
using Swashbuckle.Examples;

namespace Dorlavex.Models.Swagger
{
    public class ApiUserLicenceExample : IExamplesProvider
    {
        public object GetExamples() => new ApiUserLicence
        {
            CRM = false,
            Dorlavex = "Full",
            Rebates = true,
        };
    }
}
