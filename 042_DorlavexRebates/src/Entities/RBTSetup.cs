/*
 * Partial entity for a setup. It names the transaction table and the fields holding IDs, dates,
 * amounts, quantities, pay/receive and currency, and sets the date-range type, filter, dimension
 * and hierarchy settings, FX Guids, lock flag and schedule. It owns calculations, colour codings,
 * groups, rules and mappings. DataRangeType names the codes stored in DateRangeType, and the
 * DataRangeTypes extensions turn that int into date, period and yearly tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models;

namespace Dorlavex.Rebates.Entities
{
    public partial class RBTSetup
    {
        public RBTSetup()
        {
            RBTCalculations = new HashSet<RBTCalculation>();
            RBTColorCodings = new HashSet<RBTColorCoding>();
            RBTGroups = new HashSet<RBTGroup>();
            RBTMasterHeaders = new HashSet<RBTMasterHeader>();
            RBTMappings = new HashSet<RBTMapping>();
        }

        public int ID { get; set; }

        public int CurrentVersion { get; set; }

        /// <summary>
        /// Stored as an int and read only through the DataRangeType cast in DataRangeTypes.
        /// </summary>
        public int DateRangeType { get; set; }

        public string DateRangeFieldName { get; set; }

        public int TransactionTable { get; set; }

        public int FilterVersion { get; set; }

        public string FilterAlias { get; set; }

        public int DimensionPathID { get; set; }

        public string TransactionIDFieldName { get; set; }

        public string TransactionDateFieldName { get; set; }

        public string TransactionAmountFieldName { get; set; }

        public string PayReceiveFieldName { get; set; }

        public string TransactionQuantityFieldName { get; set; }

        public string CurrencyFieldName { get; set; }

        public string CurrencyDateFieldName { get; set; }

        public int HierarchyID { get; set; }

        public int StoreLevelNumber { get; set; }

        public int? FilterDataSpaceId { get; set; }

        public int? FilterSourceID { get; set; }

        public int? DimensionPath2ID { get; set; }

        public string FXRateCurrency { get; set; }

        public Guid FXTable { get; set; }

        public Guid FXCurrency { get; set; }

        public Guid FXDate { get; set; }

        public Guid FXRate { get; set; }

        public bool IsLocked { get; set; }

        public bool? TransactionRowsPostedOnGenerate { get; set; }

        /// <summary>
        /// Nullable, so a setup may have no schedule.
        /// </summary>
        public int? ScheduleID { get; set; }

        public string AppVersion { get; set; }

        public virtual ICollection<RBTCalculation> RBTCalculations { get; set; }

        public virtual ICollection<RBTColorCoding> RBTColorCodings { get; set; }

        public virtual ICollection<RBTGroup> RBTGroups { get; set; }

        public virtual ICollection<RBTMasterHeader> RBTMasterHeaders { get; set; }

        public virtual ICollection<RBTMapping> RBTMappings { get; set; }

        public virtual RBTMapping TransactionTableMapping { get; set; }

        public virtual RBTMapping DimensionPathMapping { get; set; }

        public virtual RBTMapping HierarchyMapping { get; set; }

        public virtual RBTMapping FilterDataSpace { get; set; }

        public virtual RBTMapping DimensionPath2 { get; set; }

        public virtual RBTSchedule RBTSchedule { get; set; }

        internal RBTSetupVersionTableTranslation RBTSetupVersionTableTranslation { get; set; }
    }
    /// <summary>
    /// A stored code outside 0 to 4 casts without error but matches none of the tests below.
    /// </summary>
    public enum DataRangeType
    {
        None = 0,
        Date = 1,
        DateAndPeriod = 2,
        Period = 3,
        Yearly = 4
    }
    public static class DataRangeTypes
    {
        /// <summary>
        /// DateAndPeriod counts as both date and period. Code 2 makes IsDatePeriod and IsPeriod
        /// both true, code 1 makes only IsDatePeriod true, and code 3 makes only IsPeriod true.
        /// </summary>
        public static bool IsDatePeriod(this RBTSetup setup) => new[] { DataRangeType.Date, DataRangeType.DateAndPeriod }.Contains((DataRangeType)setup.DateRangeType);
        public static bool IsPeriod(this RBTSetup setup) => new[] { DataRangeType.Period, DataRangeType.DateAndPeriod }.Contains((DataRangeType)setup.DateRangeType);
        /// <summary>
        /// Yearly is separate from the other two tests, and None gives false for all three.
        /// </summary>
        public static bool IsYearly(this RBTSetup setup) => DataRangeType.Yearly == (DataRangeType)setup.DateRangeType;
    }
}
