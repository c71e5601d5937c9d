/*
 * Models a financial statement request: statement ID, layout ID and name, two flags, an optional
 * budget period and an ordered list of columns, each with its own FinancialPeriod. The statement,
 * column and period classes each implement value equality over their fields, with columns compared
 * element by element in order. Serialisation relies on XmlSerializer's ShouldSerialize convention.
 * StatementLayoutID is dropped when zero, and a FinancialPeriod writes either only DefinedPeriodID
 * or explicit start and end settings, each side as fixed date parts or as offset fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    using static Dorlavex.QueryModels.QueryXml;

    public class FinancialStatement : IEquatable<FinancialStatement>
    {
        /// <summary>
        /// Each item is written as a Column element; the list starts empty, and its order matters
        /// for equality.
        /// </summary>
        [XmlArrayItem(ElementName = "Column")]
        public List<FinancialColumn> Columns { get; set; } = new List<FinancialColumn>();

        public Period BudgetPeriod { get; set; }

        [XmlAttribute]
        public bool CalculationLevels { get; set; }

        /// <summary>
        /// Defaults to true, so a document without this attribute deserialises with earnings
        /// included, since XmlSerializer sets only the attributes it finds.
        /// </summary>
        [XmlAttribute]
        public bool IncludeCurrentYearEarnings { get; set; } = true;

        [XmlAttribute]
        public int StatementID { get; set; }

        [XmlAttribute]
        public int StatementLayoutID { get; set; }

        [XmlAttribute]
        public string StatementName { get; set; }

        public override bool Equals(object obj) {
            if (obj is null) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            // Requiring identical runtime types means a derived instance never equals a base
            // instance, even with the same field values.
            if (obj.GetType() != GetType()) {
                return false;
            }

            return Equals((FinancialStatement)obj);
        }

        public bool Equals(FinancialStatement other) {
            if (other is null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            // Equals(object, object) makes two null budget periods equal. Columns must be non-null
            // on both sides for SequenceEqual, which requires the same count and the same columns
            // in the same order.
            return Equals(BudgetPeriod, other.BudgetPeriod)
                && Columns.SequenceEqual(other.Columns)
                && CalculationLevels == other.CalculationLevels
                && IncludeCurrentYearEarnings == other.IncludeCurrentYearEarnings
                && StatementLayoutID == other.StatementLayoutID
                && StatementID == other.StatementID
                && StatementName == other.StatementName;
        }

        public override int GetHashCode() {
            return HashCode.Combine(BudgetPeriod, Columns, CalculationLevels, IncludeCurrentYearEarnings, StatementID, StatementLayoutID, StatementName);
        }

        /// <summary>
        /// Zero is left out of the XML; on reading, a missing attribute leaves the int at 0, so the
        /// value round-trips.
        /// </summary>
        public bool ShouldSerializeStatementLayoutID() {
            return StatementLayoutID != 0;
        }

        /// <summary>
        /// One statement column: text attributes, a hide flag, a sequence number, a column type and
        /// an optional Period child element.
        /// </summary>
        public class FinancialColumn : IEquatable<FinancialColumn>
        {
            [XmlAttribute]
            public string BudgetMapping { get; set; }

            [XmlAttribute]
            public string Expression { get; set; }

            [XmlAttribute]
            public string Heading { get; set; }

            [XmlAttribute]
            public bool Hide { get; set; }

            [XmlAttribute]
            public string Identifier { get; set; }

            [XmlAttribute]
            public string Measure { get; set; }

            public FinancialPeriod Period { get; set; }

            [XmlAttribute]
            public int Sequence { get; set; }

            [XmlAttribute]
            public FinancialColumnType Type { get; set; }

            public override bool Equals(object obj) {
                FinancialColumn c = obj as FinancialColumn;
                return c != null && Equals(c);
            }

            public bool Equals(FinancialColumn other) {
                if (other == null) {
                    return false;
                }
                if (ReferenceEquals(this, other)) {
                    return true;
                }
                // Strings compare ordinally with ==, and Equals(Period, other.Period) treats two
                // null periods as equal and otherwise defers to FinancialPeriod.Equals.
                return BudgetMapping == other.BudgetMapping && Expression == other.Expression && Heading == other.Heading && Identifier == other.Identifier && Measure == other.Measure && Hide == other.Hide && Equals(Period, other.Period) && Sequence == other.Sequence && Type == other.Type;
            }

            public override int GetHashCode() {
                // Adds the same nine fields that Equals compares, so equal columns get equal hash
                // codes; Period contributes its own field-based hash, or 0 when null.
                HashCode c = new HashCode();
                c.Add(BudgetMapping);
                c.Add(Expression);
                c.Add(Heading);
                c.Add(Identifier);
                c.Add(Measure);
                c.Add(Hide);
                c.Add(Period);
                c.Add(Sequence);
                c.Add(Type);
                return c.ToHashCode();
            }
        }

        /// <summary>
        /// A column's time range in one of two modes. A non-zero DefinedPeriodID refers to a
        /// defined period by ID. Zero means custom start and end, each either a day/month/year date
        /// or an offset with an offset type.
        /// </summary>
        public class FinancialPeriod : IEquatable<FinancialPeriod>
        {
            [XmlAttribute]
            public int DefinedPeriodID { get; set; }

            [XmlAttribute]
            public int EndDay { get; set; }

            [XmlAttribute]
            public bool EndIsOffset { get; set; }

            [XmlAttribute]
            public int EndMonth { get; set; }

            [XmlAttribute]
            public int EndOffset { get; set; }

            [XmlAttribute]
            public string EndOffsetType { get; set; }

            [XmlAttribute]
            public int EndYear { get; set; }

            [XmlAttribute]
            public bool IsReversed { get; set; }

            [XmlAttribute]
            public int PeriodTypeID { get; set; }

            [XmlAttribute]
            public int StartDay { get; set; }

            [XmlAttribute]
            public bool StartIsOffset { get; set; }

            [XmlAttribute]
            public int StartMonth { get; set; }

            [XmlAttribute]
            public int StartOffset { get; set; }

            [XmlAttribute]
            public string StartOffsetType { get; set; }

            [XmlAttribute]
            public int StartYear { get; set; }

            public override bool Equals(object obj) {
                FinancialPeriod c = obj as FinancialPeriod;
                return c != null && Equals(c);
            }

            public bool Equals(FinancialPeriod other) {
                if (other == null) {
                    return false;
                }
                if (ReferenceEquals(this, other)) {
                    return true;
                }
                // All fifteen fields are compared, including ones the ShouldSerialize methods
                // hide, so two periods that produce identical XML can still compare unequal.
                return DefinedPeriodID == other.DefinedPeriodID && IsReversed == other.IsReversed && PeriodTypeID == other.PeriodTypeID && EndDay == other.EndDay && EndIsOffset == other.EndIsOffset && EndMonth == other.EndMonth && EndOffset == other.EndOffset && EndOffsetType == other.EndOffsetType && EndYear == other.EndYear && StartDay == other.StartDay && StartIsOffset == other.StartIsOffset && StartMonth == other.StartMonth && StartOffset == other.StartOffset && StartOffsetType == other.StartOffsetType && StartYear == other.StartYear;
            }

            public override int GetHashCode() {
                HashCode hashCode = new HashCode();
                hashCode.Add(DefinedPeriodID);
                hashCode.Add(EndDay);
                hashCode.Add(EndIsOffset);
                hashCode.Add(EndMonth);
                hashCode.Add(EndOffset);
                hashCode.Add(EndOffsetType);
                hashCode.Add(EndYear);
                hashCode.Add(IsReversed);
                hashCode.Add(PeriodTypeID);
                hashCode.Add(StartDay);
                hashCode.Add(StartIsOffset);
                hashCode.Add(StartMonth);
                hashCode.Add(StartOffset);
                hashCode.Add(StartOffsetType);
                hashCode.Add(StartYear);
                return hashCode.ToHashCode();
            }

            /// <summary>
            /// Every other ShouldSerialize method below starts from this one, so a non-zero
            /// DefinedPeriodID alone decides between defined and custom mode; in custom mode
            /// DefinedPeriodID itself is omitted.
            /// </summary>
            public bool ShouldSerializeDefinedPeriodID() {
                return DefinedPeriodID != 0;
            }

            /// <summary>
            /// Example: DefinedPeriodID 0 with EndIsOffset false writes EndIsOffset, EndDay,
            /// EndMonth and EndYear and omits EndOffset and EndOffsetType. With DefinedPeriodID 5,
            /// none of the end fields is written.
            /// </summary>
            public bool ShouldSerializeEndDay() {
                return !ShouldSerializeDefinedPeriodID() && !EndIsOffset;
            }

            public bool ShouldSerializeEndIsOffset() {
                return !ShouldSerializeDefinedPeriodID();
            }

            public bool ShouldSerializeEndMonth() {
                return !ShouldSerializeDefinedPeriodID() && !EndIsOffset;
            }

            /// <summary>
            /// The offset pair mirrors the date triple: in custom mode the pair is written exactly
            /// when EndIsOffset is true, so the two sets never appear together.
            /// </summary>
            public bool ShouldSerializeEndOffset() {
                return !ShouldSerializeDefinedPeriodID() && EndIsOffset;
            }

            public bool ShouldSerializeEndOffsetType() {
                return !ShouldSerializeDefinedPeriodID() && EndIsOffset;
            }

            public bool ShouldSerializeEndYear() {
                return !ShouldSerializeDefinedPeriodID() && !EndIsOffset;
            }

            /// <summary>
            /// IsReversed and PeriodTypeID, like the two IsOffset flags, are written in every
            /// custom-mode period regardless of offsets.
            /// </summary>
            public bool ShouldSerializeIsReversed() {
                return !ShouldSerializeDefinedPeriodID();
            }

            public bool ShouldSerializePeriodTypeID() {
                return !ShouldSerializeDefinedPeriodID();
            }

            public bool ShouldSerializeStartDay() {
                return !ShouldSerializeDefinedPeriodID() && !StartIsOffset;
            }

            public bool ShouldSerializeStartIsOffset() {
                return !ShouldSerializeDefinedPeriodID();
            }

            public bool ShouldSerializeStartMonth() {
                return !ShouldSerializeDefinedPeriodID() && !StartIsOffset;
            }

            /// <summary>
            /// Start fields follow the same rules as the end fields, keyed on StartIsOffset, so
            /// start and end can use different modes.
            /// </summary>
            public bool ShouldSerializeStartOffset() {
                return !ShouldSerializeDefinedPeriodID() && StartIsOffset;
            }

            public bool ShouldSerializeStartOffsetType() {
                return !ShouldSerializeDefinedPeriodID() && StartIsOffset;
            }

            public bool ShouldSerializeStartYear() {
                return !ShouldSerializeDefinedPeriodID() && !StartIsOffset;
            }
        }

        public enum ColumnPeriodType
        {
            CUSTOM,
            DEFINED
        }

        /// <summary>
        /// StringEnumConverter makes JSON carry member names such as SUM instead of numbers;
        /// XmlSerializer writes enum attributes by name anyway.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public enum FinancialColumnType
        {
            CALCULATION,
            SUM,
            TOTAL,
            VARIANCE_PERCENTAGE,
            VARIANCE_VALUE,
            VARIANCE_VALUE_PERCENTAGE
        }
    }

}
