/*
 * Carries a project ID, a new name, optional validity dates and a month increment used when
 * cloning.
 */
using System;

namespace Dorlavex.Rebates.Models
{
    public class ClonedProjectParameters
    {
        public int ID { get; set; }
        public int IncrementMonths { get; set; }
        public string Name { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
    }
}
