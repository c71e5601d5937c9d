/*
 * Supplies fixed sample objects that Swashbuckle examples providers return for the API
 * documentation: single and listed databases, defined periods and a user clone. The two database
 * samples are static instances created once, so the single and list examples show the same
 * objects.
 */
using Dorlavex.Models.API;
using Shared.Web.Extensions;
using System.Collections.Generic;
using Dorlavex.Constants;

namespace Dorlavex.Models.Swagger
{
    public static class SampleApiDatabases
    {
        /// <summary>
        /// Created once by the static initializer and returned as the same instance on every read.
        /// </summary>
        public static ApiDatabase InventoryDB { get; } = new ApiDatabase { Title = "Inventory", ID = 33 };

        public static ApiDatabase SalesDB { get; } = new ApiDatabase { Title = "Sales", ID = 78 };
    }

    public class ApiDatabaseExample : Swashbuckle.Examples.IExamplesProvider
    {
        public object GetExamples() => SampleApiDatabases.SalesDB;
    }

    public class ApiDatabaseExampleMultiple : Swashbuckle.Examples.IExamplesProvider
    {
        public object GetExamples() => new List<ApiDatabase>()
        {
            SampleApiDatabases.SalesDB,
            SampleApiDatabases.InventoryDB
        };
    }

    public class ApiDefinedPeriodCollectionExample : Swashbuckle.Examples.IExamplesProvider
    {
        public object GetExamples() => new List<ApiDefinedPeriod>
        {
            new ApiDefinedPeriod() { ID = 1, Name = "Rolling 12 months" },
            new ApiDefinedPeriod() { ID = 2, Name = "Last Quarter" },
            new ApiDefinedPeriod() { ID = 3, Name = DateTimeConstants.Year.STRING_CURRENT_YEAR }
        };
    }

    public class ApiUserCloneExample : Swashbuckle.Examples.IExamplesProvider
    {
        public object GetExamples() =>
            new ApiUserClone()
            {
                Email = "alice.smith@example.com",
                IsLDAPAuthenticated = false,
                Name = "Alice Smith",
                Username = "alice_smith"
            };
    }
}
