/*
 * Supplies a two-folder list as Swashbuckle example data, in which the second folder sets both
 * flags that the first leaves off.
 */
using Dorlavex.Master.Models;
using Swashbuckle.Examples;
using System.Collections.Generic;

namespace Dorlavex.Models.Swagger
{
    public class FolderExampleMultiple : IExamplesProvider
    {
        public object GetExamples() => new List<Folder>
        {
            new Folder
            {
                // This first entry matches FolderExample exactly.
                CanAcceptPost = false,
                ID = 26,
                Name = "Sales",
                NativeDashboard = false
            },
            new Folder
            {
                CanAcceptPost = true,
                ID = 72,
                Name = "Inventory",
                NativeDashboard = true
            },
        };
    }
}
