/*
 * Supplies one sample Folder as Swashbuckle example data, with both the posting and the
 * native-dashboard flags off.
 */
using Dorlavex.Master.Models;
using Swashbuckle.Examples;

namespace Dorlavex.Models.Swagger
{
    public class FolderExample : IExamplesProvider
    {
        public object GetExamples() => new Folder
        {
            CanAcceptPost = false,
            ID = 26,
            Name = "Sales",
            NativeDashboard = false
        };
    }
}
