/*
 * Statement shape for the API, carrying extra dimension names, their global IDs and optional
 * detail rows.
 */
using System;
using System.Collections.Generic;
using Dorlavex.FS.Models;


namespace Dorlavex.Models.API
{
    public class ApiStatement : Statement
    {
        /// <summary>
        /// `new` hides the base member, so code typed as Statement reads the base value, not this
        /// one.
        /// </summary>
        public new Guid DatabaseGlobalId { get; set; }

        public List<string> AdditionalDimensions { get; set; }

        public List<Guid?> AdditionalDimensionGlobalIds { get; set; }

        public IEnumerable<StatementDetail> Details { get; set; }

        /// <summary>
        /// Details is left out when null.
        /// </summary>
        public bool ShouldSerializeDetails() => Details != null;
    }
}
