/*
 * Describes a named period comparison for a database: current, previous and budget ranges, where
 * each range end is given either as an actual date or as an offset. SetFromQueryXmlSpans fills the
 * current and previous ranges from a query's current and variance periods, choosing a period type
 * and computing four dates for it. Each date is then written through SetMomentActual, which stores
 * it as an actual date and clears the offset fields. The writes go through reflection, which
 * builds each property name from a moment prefix and a property kind, so the enum names must match
 * the property names exactly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Dorlavex.Database.Metadata;
using Dorlavex.Query;
using Dorlavex.Query.Extensions;
using Dorlavex.QueryModels;
using DM = Dorlavex.Database.Metadata;

namespace Dorlavex.Master.Models
{
    public class DefinedPeriod : IDefinedPeriod
    {
        /// <summary>
        /// These member names are the property-name prefixes. SetMomentProperty joins a prefix and
        /// a property kind, so CurrentStart plus Actual targets CurrentStartActual. There is no
        /// budget prefix, so budget fields can't be set this way.
        /// </summary>
        public enum MomentPrefix
        {
            CurrentStart,
            CurrentEnd,
            PreviousStart,
            PreviousEnd
        }

        /// <summary>
        /// These are the suffixes paired with MomentPrefix. Renaming a member here, or the property
        /// it matches, breaks the reflection lookup.
        /// </summary>
        public enum MomentProperty
        {
            IsOffset,
            Actual,
            Offset,
            OffsetType,
            OffsetPeriodTypeID
        }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTime? CurrentEndActual { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public bool CurrentEndIsOffset { get; set; }
        public int? CurrentEndOffset { get; set; }
        public int? CurrentEndOffsetPeriodTypeID { get; set; }
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string CurrentEndOffsetType { get; set; }
        public string CurrentEndPeriodName { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTime? CurrentStartActual { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public bool CurrentStartIsOffset { get; set; }
        public int? CurrentStartOffset { get; set; }
        public int? CurrentStartOffsetPeriodTypeID { get; set; }
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string CurrentStartOffsetType { get; set; }
        public string CurrentStartPeriodName { get; set; }
        public int DatabaseID { get; set; }
        public int ID { get; set; }
        public bool IsReversed { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Name { get; set; }
        public int PeriodTypeID { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTime? PreviousEndActual { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public bool PreviousEndIsOffset { get; set; }
        public int? PreviousEndOffset { get; set; }
        public int? PreviousEndOffsetPeriodTypeID { get; set; }
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string PreviousEndOffsetType { get; set; }
        public string PreviousEndPeriodName { get; set; }
        /// <summary>
        /// Budget fields have no validation attributes, and SetFromQueryXmlSpans never touches
        /// them.
        /// </summary>
        public DateTime? BudgetEndActual { get; set; }
        public bool? BudgetEndIsOffset { get; set; }
        public int? BudgetEndOffset { get; set; }
        public int? BudgetEndOffsetPeriodTypeID { get; set; }
        public string BudgetEndOffsetType { get; set; }
        public string BudgetEndPeriodName { get; set; }
        public DateTime? BudgetStartActual { get; set; }
        public bool? BudgetStartIsOffset { get; set; }
        public int? BudgetStartOffset { get; set; }
        public int? BudgetStartOffsetPeriodTypeID { get; set; }
        public string BudgetStartOffsetType { get; set; }
        public string BudgetStartPeriodName { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTime? PreviousStartActual { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public bool PreviousStartIsOffset { get; set; }
        public int? PreviousStartOffset { get; set; }
        public int? PreviousStartOffsetPeriodTypeID { get; set; }
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string PreviousStartOffsetType { get; set; }
        public string PreviousStartPeriodName { get; set; }
        public int? UserID { get; set; }

        /// <summary>
        /// The current period decides the type for both ranges; the variance period only supplies
        /// values for the previous range, read under that same type.
        /// </summary>
        public void SetFromQueryXmlSpans(Dorlavex.QueryModels.QueryXml.Period current, Dorlavex.QueryModels.QueryXml.Period variance,
            DM.DatabaseMetadata databaseMetadata)
        {
            // If the period type matches none of the four cases, all four dates stay at
            // DateTime.MinValue and are still written below, while PeriodTypeID keeps its old
            // value.
            DateTime startCurrent = default(DateTime);
            DateTime endCurrent = default(DateTime);
            DateTime startPrevious = default(DateTime);
            DateTime endPrevious = default(DateTime);


            IsReversed = current.IsReversed;


            // Built-in types get fixed negative IDs (year -3, month -2, day -1), while custom
            // types look up their ID in metadata. The dates for built-in types are parsed from
            // text assembled out of the period's parts.
            switch (current.Type)
            {
                case "Year":
                    PeriodTypeID = -3; // year
                    startCurrent = DateTime.Parse(String.Format("{0}-01-01", current.StartYear));
                    endCurrent = DateTime.Parse(String.Format("{0}-12-31", current.EndYear));
                    startPrevious = DateTime.Parse(String.Format("{0}-01-01", variance.StartYear));
                    endPrevious = DateTime.Parse(String.Format("{0}-12-31", variance.EndYear));

                    break;

                case "Month":
                    PeriodTypeID = -2; // month

                    startCurrent = DateTime.Parse(String.Format("{0}-{1}-01", current.StartYear, current.StartMonth));
                    // The last day of the end month is found by moving to the first day of the
                    // next month and stepping back one day, which handles month length and leap
                    // years; for example, EndMonth 2 in a leap year ends on the 29th.
                    DateTime tempDate = DateTime.Parse(String.Format("{0}-{1}-01", current.EndYear, current.EndMonth));
                    tempDate = tempDate.AddMonths(1);
                    endCurrent = tempDate.AddDays(-1);

                    startPrevious = DateTime.Parse(String.Format("{0}-{1}-01", variance.StartYear,
                        variance.StartMonth));
                    tempDate = DateTime.Parse(String.Format("{0}-{1}-01", variance.EndYear, variance.EndMonth));
                    tempDate = tempDate.AddMonths(1);
                    endPrevious = tempDate.AddDays(-1);

                    break;

                case "Day":
                    PeriodTypeID = -1; // day

                    startCurrent = DateTime.Parse(String.Format("{0}-{1}-{2}", current.StartYear, current.StartMonth,
                        current.StartDay));
                    endCurrent = DateTime.Parse(String.Format("{0}-{1}-{2}", current.EndYear, current.EndMonth,
                        current.EndDay));

                    startPrevious = DateTime.Parse(String.Format("{0}-{1}-{2}", variance.StartYear, variance.StartMonth,
                        variance.StartDay));
                    endPrevious = DateTime.Parse(String.Format("{0}-{1}-{2}", variance.EndYear, variance.EndMonth,
                        variance.EndDay));

                    break;

                case "Custom":
                    // Single throws when no period type matches the custom name or when more than
                    // one does; the same holds for each moment lookup below.
                    PeriodTypeID = databaseMetadata.PeriodTypes.Single(t => t.Name == current.CustomPeriodType).ID;

                    List<Moment> moments = this.GetPeriodType(databaseMetadata).Moments;
                    // Start dates come from the moment named as the start and end dates from the
                    // moment named as the end, so one range can span several moments.
                    startCurrent = moments.Single(m => m.Name == current.CustomStart).Start;
                    endCurrent = moments.Single(m => m.Name == current.CustomEnd).End;
                    startPrevious = moments.Single(m => m.Name == variance.CustomStart).Start;
                    endPrevious = moments.Single(m => m.Name == variance.CustomEnd).End;
                    break;
            }

            // Each write replaces any offset setting, so after this call all four current and
            // previous ends are actual dates.
            SetMomentActual(MomentPrefix.CurrentStart, startCurrent);
            SetMomentActual(MomentPrefix.CurrentEnd, endCurrent);
            SetMomentActual(MomentPrefix.PreviousStart, startPrevious);
            SetMomentActual(MomentPrefix.PreviousEnd, endPrevious);
        }

        private void SetMomentActual(MomentPrefix moment, DateTime dateTime)
        {
            SetMomentProperty(moment, MomentProperty.Actual, dateTime);
            SetMomentProperty(moment, MomentProperty.IsOffset, false);
            // Clearing to null is accepted because the Offset, OffsetPeriodTypeID and OffsetType
            // properties are nullable ints or strings.
            SetMomentProperty(moment, MomentProperty.Offset, null);
            SetMomentProperty(moment, MomentProperty.OffsetPeriodTypeID, null);
            SetMomentProperty(moment, MomentProperty.OffsetType, null);
        }

        private void SetMomentProperty(MomentPrefix moment, MomentProperty momentProperty, object value)
        {
            // The name is built by concatenation; for example, PreviousEnd plus OffsetType gives
            // PreviousEndOffsetType. A name with no matching property returns null, and the next
            // line then throws.
            PropertyInfo property = this.GetType().GetProperty(moment + momentProperty.ToString());

            var propertyType = property.PropertyType;

            // Null is rejected only for non-nullable value types, such as the IsOffset bools;
            // DateTime?, nullable ints and strings accept it.
            if (value == null && propertyType.IsValueType && Nullable.GetUnderlyingType(propertyType) == null)
                throw new ArgumentNullException("value", property.Name + " can not be assigned a value of null.");
            // A boxed DateTime passes for a DateTime? property, because a Nullable type is
            // assignable from its underlying type; a mismatch, such as an int for a string,
            // throws.
            if (value != null && !propertyType.IsAssignableFrom(value.GetType()))
                throw new ArgumentException(property.Name + " can not be assigned value of type " +
                                            value.GetType().Name + ".");

            property.SetValue(this, value);
        }
    }
}
