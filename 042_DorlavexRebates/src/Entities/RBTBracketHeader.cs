/*
 * Entity with the settings shared by the bracket rows of one master detail: calculation method and
 * type, bracket period, basis mapping, retrospective and pro-rata flags, reference period and an
 * optional seasonal calendar.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Rebates.Entities
{
    public class RBTBracketHeader
    {
        public RBTBracketHeader()
        {
            // Starting with an empty set lets callers add bracket rows without a null check.
            RBTBracketDetails = new HashSet<RBTBracketDetail>();
        }

        /// <summary>
        /// Shares its key with its master detail, and bracket rows point back through the same
        /// MasterDetailID.
        /// </summary>
        public int MasterDetailID { get; set; }

        public byte CalculationMethodID { get; set; }

        public byte BracketPeriodID { get; set; }

        public DateTime? CumulativePeriodStart { get; set; }

        public Guid BracketBasisID { get; set; }

        public bool Retrospective { get; set; }

        public bool ProRata { get; set; }

        public byte? YearlyBracketPeriodStart { get; set; }

        public DateTime? ReferencePeriodStartMonth { get; set; }

        public DateTime? ReferencePeriodEndMonth { get; set; }

        /// <summary>
        /// The extensions cast this to BracketCalculationType to pick the label for a missing lower
        /// bound and to drive bracket calculation.
        /// </summary>
        public byte CalculationTypeID { get; set; }

        public int? SeasonalCalendarID { get; set; }

        public string RetrospectiveType { get; set; }

        public decimal? RetrospectiveThreshold { get; set; }

        public virtual ICollection<RBTBracketDetail> RBTBracketDetails { get; set; }

        public virtual RBTBracketPeriod RBTBracketPeriod { get; set; }

        public virtual RBTCalculationMethod RBTCalculationMethod { get; set; }

        public virtual RBTMapping BracketBasis { get; set; }

        public virtual RBTMasterDetail RBTMasterDetail { get; set; }

        public virtual RBTSeasonalCalendar RBTSeasonalCalendar { get; set; }
    }
}
