/*
 * Carries the arguments for one custom action run as a JSON-serialisable bag: four connection
 * strings plus subdomain, organisation GUID, action ID and scheduled flag. FromString and ToJSON
 * round-trip it through Json.NET, and ToConnectionStrings regroups the connection strings.
 */
using System;
using Newtonsoft.Json;
using Shared.App;

namespace Dorlavex.Master.AWS.Batch
{
    public class CustomActionArguments
    {
        public string MasterConnectionString { get; set; }
        public string CRMConnectionString { get; set; }
        public string RebatesConnectionString { get; set; }
        public string SyncConnectionString { get; set; }

        public string Subdomain { get; set; }
        public Guid OrgGuid { get; set; }
        public int CustomActionID { get; set; }
        public bool IsScheduled { get; set; }

        public static CustomActionArguments FromString(string json)
        {
            return JsonConvert.DeserializeObject<CustomActionArguments>(json);
        }

        public string ToJSON()
        {
            return JsonConvert.SerializeObject(this);
        }

        public ConnectionStrings ToConnectionStrings() 
        {
            // Arguments go in the order Master, Sync, Rebates, CRM, which is not the order the
            // properties are declared in.
            return new(MasterConnectionString, SyncConnectionString, RebatesConnectionString, CRMConnectionString);
        }


    }
}
