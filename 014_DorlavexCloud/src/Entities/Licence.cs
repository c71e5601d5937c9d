/*
 * Entity for a Licence row: a named licence key with feature flags and seat counts, plus who
 * created it and when.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    public class Licence
    {
        public int ID { get; set; }
        public int? CreatedByID { get; set; }
        public DateTime CreatedOn { get; set; }
        public bool LicenceBudgetingAndForecasting { get; set; }
        public int LicenceCount { get; set; }
        /// <summary>
        /// The nullable counts are optional, while LicenceCount is required.
        /// </summary>
        public int? LicenceCRMCount { get; set; }
        public bool LicenceFinancialStatements { get; set; }
        public string LicenceKey { get; set; }
        public string LicenceName { get; set; }
        public int? LicenceRebatesCount { get; set; }
        public int? LicenceViewerCount { get; set; }
    }
}
