/*
 * Pairs a custom period type with whether any solution uses it.
 */
using Dorlavex.Master.Models;

namespace Dorlavex.Areas.Administration.Views.CustomPeriodType
{
    public class IndexViewModel
    {
        public Master.Models.CustomPeriodType CustomPeriodType { get; set; }
        
        public bool IsUsedInSolution { get; set; }
        
        /// <summary>
        /// This is true only when the type has no sync item name (null, empty or whitespace) and no
        /// solution uses it. CustomPeriodType must be set before reading this.
        /// </summary>
        public bool ShouldRenderControlsToEditCustomPeriodType => string.IsNullOrWhiteSpace(CustomPeriodType.SyncItemName) && !IsUsedInSolution;
    }
}
