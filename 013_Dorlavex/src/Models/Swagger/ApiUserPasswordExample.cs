/*
 * Supplies a sample ApiUserPassword, holding a literal password value, as Swashbuckle example
 * data.
 */
using Dorlavex.Models.API;
using Swashbuckle.Examples;

namespace Dorlavex.Models.Swagger
{
    public class ApiUserPasswordExample : IExamplesProvider
    {
        public object GetExamples() => new ApiUserPassword
        {
            Password = "my_password"
        };
    }
}
