using FluentValidation;
using Dorlavex.Cloud.Constants;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Models.Filters
{
    /// <summary>
    /// A filter that holds only default values leaves the ID filters at 0 and Products empty.
    /// </summary>
    public class OrganisationsFilter
    {
        public IList<Products> Products { get; set; } = new List<Products>();
        public int GroupID { get; set; }
        public int RegionID { get; set; }
        public string? Search { get; set; }
        public int ServerID { get; set; }
        public bool? UpgradeSuccessful { get; set; }

        /// <summary>
        /// Null IsLocked and IsBillable values mean no filtering on that state.
        /// </summary>
        public bool DeletedOnly { get; set; }

        /// <summary>
        /// Filter for locked status of organisation. Null = all
        /// </summary>
        public bool? IsLocked { get; set; }

        /// <summary>
        /// Filter for billable status of organisation. Null = all
        /// </summary>
        public BillableState? IsBillable { get; set; } = null;
    }
}
