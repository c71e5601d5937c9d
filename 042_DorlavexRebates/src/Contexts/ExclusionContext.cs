/*
 * Maps exclusion restrictions between RBTMasterRestrictExclude rows and Exclusion models. Two
 * properties are renamed through the map, and the dimension name comes from the row's
 * RestrictBasedOn mapping.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;

namespace Dorlavex.Rebates.Contexts
{
    /// <summary>
    /// Maps a rebate's exclusion restrictions (RBTMasterRestrictExclude) to their models.
    /// </summary>
    public class ExclusionContext : EntityContext<Exclusion, RBTMasterRestrictExclude>
    {
        internal ExclusionContext(RebatesContext rebates) : base(rebates)
        {
            // Names are matched case-insensitively; BasedOnCode is stored in RestrictLinkField and
            // RebateID in MasterHeaderID.
            ModelToEntityPropertiesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { nameof(Exclusion.BasedOnCode), nameof(RBTMasterRestrictExclude.RestrictLinkField) },
                { nameof(Exclusion.RebateID), nameof(RBTMasterRestrictExclude.MasterHeaderID) }
            };
        }

        internal override void MapEntityToModel(RBTMasterRestrictExclude entity, Exclusion model)
        {
            base.MapEntityToModel(entity, model);
            // Set after the base copy, so the map cannot overwrite it; it stays null when
            // RestrictBasedOn is null.
            model.BasedOnDimension = entity.RestrictBasedOn?.MappedToName;
        }
    }
}
