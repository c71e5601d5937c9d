using Dorlavex.Database.Options;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Json;
using Newtonsoft.Json;
using Shared.Sql.Connection;

namespace Dorlavex.Master.BuiltDatabase
{
    /// <summary>
    /// Stores the Project as JSON; reads and writes both use BuiltProjectContractResolver so the
    /// two stay symmetric.
    /// </summary>
    public class DatabaseProjectVersionFacade : AbstractDatabaseOptionFacade<Project>
    {
        public DatabaseProjectVersionFacade(IWrappedDBConnection connectionToDatabase) : base(connectionToDatabase)
        {
        }

        protected override string OptionKey => "ProjectVersion";

        protected override Project ConvertValueFromString(string value)
        {
            if(string.IsNullOrWhiteSpace(value))
            {
                // The new instance route delete the entire database early
                // in the instance process if a switch has been made in project
                // version. Since it will be rebuilt as soon as the process has
                // completed if we error on a missing ProjectVersion option then
                // it breaks the new instance pipeline. So if we can't find the
                // option we just say no.
                return null;
            }

            return JsonConvert.DeserializeObject<Project>(value, new JsonSerializerSettings
            {
                ContractResolver = BuiltProjectContractResolver.Instance,
            });
        }

        protected override string ConvertValueToString(Project value)
        {
            return JsonConvert.SerializeObject(value, new JsonSerializerSettings
            {
                ContractResolver = BuiltProjectContractResolver.Instance,
            });
        }
    }
}
