/*
 * Holds the calculation settings of a rebate setup: payable and receivable flags, the scalar and
 * stream mappings each side calculates from, precision values, scheduling fields, and audit and
 * job bookkeeping. Each mapping appears twice, as a nullable Guid key and as a virtual RBTMapping
 * navigation property. GetMappings collects whichever of the six navigation properties are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Rebates.Entities
{
    public partial class RBTSetup
    {
        // The constructor, ID, ScheduleID, RBTCalculations, RBTMasterHeaders, RBTGroups and
        // RBTSchedule are declared in RBTSetup.cs.
        public bool Payable { get; set; }
        public bool Receivable { get; set; }
        public Guid? PayableCalculationBaseScalarID { get; set; }
        public Guid? PayableCalculationQTYScalarID { get; set; }
        public Guid? PayableCalculationStreamID { get; set; }
        public Guid? ReceivableCalculationBaseScalarID { get; set; }
        public Guid? ReceivableCalculationQTYScalarID { get; set; }
        public Guid? ReceivableCalculationStreamID { get; set; }
        public int? DefaultYearlyBracketPeriodStartMonth { get; set; }
        /// <summary>
        /// Stored as bytes, so each precision value is limited to 0 through 255.
        /// </summary>
        public byte CalculationPrecision { get; set; }
        public byte DisplayPrecision { get; set; }
        public bool EditableCalculationDate { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public DateTime? LastCalculated { get; set; }
        public string JobID { get; set; }
        public bool IsActive { get; set; }
        public int? DatabaseId { get; set; }

        public virtual RBTMapping PayableCalculationBaseScalar { get; set; }
        public virtual RBTMapping PayableCalculationQTYScalar { get; set; }
        public virtual RBTMapping PayableCalculationStream { get; set; }
        public virtual RBTMapping ReceivableCalculationBaseScalar { get; set; }
        public virtual RBTMapping ReceivableCalculationQTYScalar { get; set; }
        public virtual RBTMapping ReceivableCalculationStream { get; set; }
        public virtual RBTSetup RBTSetup1 { get; set; }
        public virtual RBTSetup RBTSetup2 { get; set; }

        /// <summary>
        /// The list is filled from the six navigation properties in a fixed order when the method
        /// is called, so properties assigned afterwards are not seen. The null filter is deferred
        /// and only runs when the result is enumerated, so a setup with only a payable stream
        /// yields exactly one mapping.
        /// </summary>
        public IEnumerable<RBTMapping> GetMappings()
        {
            return new List<RBTMapping>
            {
                PayableCalculationBaseScalar,
                PayableCalculationQTYScalar,
                PayableCalculationStream,
                ReceivableCalculationBaseScalar,
                ReceivableCalculationQTYScalar,
                ReceivableCalculationStream
            }.Where(m => m != null);
        }
    }
}
