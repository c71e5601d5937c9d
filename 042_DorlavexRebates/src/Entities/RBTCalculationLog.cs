/*
 * Entity for one timestamped status entry of a calculation, optionally tied to a master header;
 * AddLogEntry fills DateTime in UTC.
 */
using System;

namespace Dorlavex.Rebates.Entities
{
    public class RBTCalculationLog
    {
        public int ID { get; set; }
        public int CalculationID { get; set; }
        public DateTime DateTime { get; set; }
        public string Status { get; set; }
        public int? MasterHeaderID { get; set; }
        public virtual RBTCalculation RBTCalculation { get; set; }
        public virtual RBTMasterHeader RBTMasterHeader { get; set; }
    }
}
