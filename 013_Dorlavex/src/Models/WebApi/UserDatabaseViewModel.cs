/*
 * Adds a per-user default period, ordering sequence and modification time to DatabaseViewModel.
 */
using System;

namespace Dorlavex.Models.WebApi
{
    public class UserDatabaseViewModel : DatabaseViewModel
    {
        public string DefaultPeriod { get; set; }
        public int? DefaultPeriodID { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public int? Sequence { get; set; }
    }
}
