using Dorlavex.Models.Validators;
using Dorlavex.MultiLingual.LanguageResources;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Models.WebApi
{
    /// <summary>
    /// A period type with its date bounds, its list of Moment items and an optional link to a sync
    /// source and item. It also lists the solution names linked to it. ID and Name are declared the
    /// same way as in Moment, so validation keys follow the same pattern.
    /// </summary>
    public class PeriodType : WebApiObject
    {
        [ValidationKey(nameof(Name))]
        public int ID { get; set; }
        public DateTime? MaxDate { get; set; }
        public DateTime? MinDate { get; set; }
        public DateTime ModifiedOn { get; set; }
        public List<Moment> Moments { get; set; }

        [Required(AllowEmptyStrings = false, ErrorMessageResourceType = typeof(Language), ErrorMessageResourceName = "NameIsRequired")]
        public string Name { get; set; }

        public bool IsLinkedToSyncItem { get; set; }

        /// <summary>
        /// The RequiredIf condition names IsLinkedToSyncItem with value true.
        /// </summary>
        [RequiredIf(nameof(IsLinkedToSyncItem), true, ErrorMessageResourceType = typeof(Language), ErrorMessageResourceName = "SyncSourceIsRequired")]
        public string SyncSourceName { get; set; }

        /// <summary>
        /// This RequiredIf condition names SyncSourceName with value null.
        /// </summary>
        [RequiredIf(nameof(SyncSourceName), null, ErrorMessageResourceType = typeof(Language), ErrorMessageResourceName = "SyncItemIsRequired")]
        public string SyncItemName { get; set; }

        public bool SyncItemIsAvailable { get; set; }

        public List<string> LinkedSolutionNames { get; set; }
    }
}
