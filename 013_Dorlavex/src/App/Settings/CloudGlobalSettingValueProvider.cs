/*
 * Reads a global cloud setting, meaning one tied to neither a user nor an organisation, matching
 * the name case-insensitively.
 */
using Dorlavex.Cloud.Settings.Read;
using System.Linq;
using Dorlavex.Cloud.Entities;

namespace Dorlavex.App.Settings
{
    public class CloudGlobalSettingValueProvider : ICloudGlobalSettingValueProvider
    {
        private readonly ICloudEntities _entities;

        public CloudGlobalSettingValueProvider(ICloudEntities entities)
        {
            _entities = entities;
        }

        public string GetSettingValueOrDefault(string name)
        {
            // Returns null when nothing matches. SingleOrDefault throws if two global rows share
            // the name.
            return _entities.Settings.SingleOrDefault(s =>
                !s.UserID.HasValue && !s.OrganisationID.HasValue && s.Name.ToLower() == name.ToLower())?.Value;
        }
    }
}
