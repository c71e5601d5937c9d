/*
 * Maps a named custom period type and its list of periods onto the stored entity of the same name,
 * creating that entity when none exists. The first Apply looks the type up by name and hands it to
 * the second. The second copies this model's properties across, drops the entity's old periods and
 * rebuilds them from CustomPeriods. The entity it used is kept in ResultantCustomPeriodTypeEntity
 * so a caller can link it afterwards.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using Shared.Extensions;

using Dorlavex.Master.Entities;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.Models.Solutions
{
    public class CustomPeriodType
    {
        public string Name { get; set; }

        public string SyncItemName { get; set; }

        public string SyncSourceName { get; set; }

        public List<CustomPeriod> CustomPeriods { get; set; } = new List<CustomPeriod>();

        /// <summary>
        /// Json.NET calls this by naming convention, so a blank SyncItemName is left out of the
        /// output.
        /// </summary>
        public bool ShouldSerializeSyncItemName()
        {
            return !string.IsNullOrWhiteSpace(SyncItemName);
        }

        public bool ShouldSerializeSyncSourceName()
        {
            return !string.IsNullOrWhiteSpace(SyncSourceName);
        }

        [JsonIgnore]
        internal Entities.CustomPeriodType ResultantCustomPeriodTypeEntity { get; private set; }

        internal void Apply(MasterContext masterContext)
        {
            var customPeriodTypeEntity = masterContext.MasterEntities.CustomPeriodTypes.SingleOrDefault(mc => mc.Name == Name);
            if (customPeriodTypeEntity == null)
            {
                customPeriodTypeEntity = new Entities.CustomPeriodType();
            }
            Apply(customPeriodTypeEntity, masterContext);
            // An ID of zero means the entity was created above, so only then is it added to the
            // set.
            if (customPeriodTypeEntity.ID == 0) {
                masterContext.MasterEntities.CustomPeriodTypes.Add(customPeriodTypeEntity);
            }
        }

        internal void Apply(Entities.CustomPeriodType periodType, MasterContext masterContext)
        {
            ObjectExtensions.CopyProperties(periodType, this);
            masterContext.MasterEntities.CustomPeriods.RemoveRange(periodType.CustomPeriods);
            foreach (var customPeriod in CustomPeriods)
            {
                var customPeriodEntity = new Entities.CustomPeriod();
                ObjectExtensions.CopyProperties(customPeriodEntity, customPeriod);
                periodType.CustomPeriods.Add(customPeriodEntity);
            }
            ResultantCustomPeriodTypeEntity = periodType;
        }
    }
}
