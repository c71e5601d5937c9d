/*
 * Maps inclusion restrictions between RBTMasterRestrictInclude rows and Inclusion models. The map
 * renames two properties, and the dimension name is read through the row's RestrictBasedOn
 * mapping.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;

namespace Dorlavex.Rebates.Contexts
{
    /// <summary>
    /// Maps a rebate's inclusion restrictions (RBTMasterRestrictInclude) to their models.
    /// </summary>
    public class InclusionContext : EntityContext<Inclusion, RBTMasterRestrictInclude>
    {
        internal InclusionContext(RebatesContext rebates) : base(rebates)
        {
            // Names are matched ignoring case; the model's BasedOnCode is the entity's
            // RestrictLinkField and its RebateID the entity's MasterHeaderID.
            ModelToEntityPropertiesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { nameof(Inclusion.BasedOnCode), nameof(RBTMasterRestrictInclude.RestrictLinkField) },
                { nameof(Inclusion.RebateID), nameof(RBTMasterRestrictInclude.MasterHeaderID) }
            };
        }

        internal override void MapEntityToModel(RBTMasterRestrictInclude entity, Inclusion model)
        {
            base.MapEntityToModel(entity, model);
            // Filled after the base copy; it stays null when the row has no RestrictBasedOn.
            model.BasedOnDimension = entity.RestrictBasedOn?.MappedToName;
        }
    }
}
