/*
 * Models a saved period for XmlSerializer. Each constructor sets Type to match the parts it fills
 * in. Two periods count as equal when every one of their eleven serialized values matches.
 * GetHashCode hashes the same eleven values, so equal periods hash alike when they are used as
 * keys or set members.
 */
using System;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    public partial class QueryXml
    {
        /// <summary>
        /// A saved period from a start to an end. Type is "Year", "Month" or "Day" after the parts
        /// that are set, or "Custom" for a custom period type, whose periods are named in
        /// CustomStart and CustomEnd.
        /// </summary>
        public class Period : IEquatable<Period>
        {
            /// <summary>
            /// Used by XmlSerializer; Type stays null until it is read or set.
            /// </summary>
            public Period()
            {
            }

            /// <summary>
            /// Months and days stay 0, so a year period differs from a month period over the same
            /// years both in Type and in those zeros.
            /// </summary>
            public Period(int startYear, int endYear)
            {
                Type = "Year";
                StartYear = startYear;
                EndYear = endYear;
            }

            public Period(int startYear, int startMonth, int endYear, int endMonth)
            {
                Type = "Month";
                StartYear = startYear;
                StartMonth = startMonth;
                EndYear = endYear;
                EndMonth = endMonth;
            }

            public Period(int startYear, int startMonth, int startDay, int endYear, int endMonth, int endDay)
            {
                Type = "Day";
                StartYear = startYear;
                StartMonth = startMonth;
                StartDay = startDay;
                EndYear = endYear;
                EndMonth = endMonth;
                EndDay = endDay;
            }

            [XmlAttribute]
            public string CustomEnd { get; set; }

            [XmlAttribute]
            public string CustomPeriodType { get; set; }

            [XmlAttribute]
            public string CustomStart { get; set; }

            [XmlAttribute]
            public int EndDay { get; set; }

            [XmlAttribute]
            public int EndMonth { get; set; }

            [XmlAttribute]
            public int EndYear { get; set; }

            [XmlAttribute]
            public bool IsReversed { get; set; }

            [XmlAttribute]
            public int StartDay { get; set; }

            [XmlAttribute]
            public int StartMonth { get; set; }

            [XmlAttribute]
            public int StartYear { get; set; }

            [XmlAttribute]
            public string Type { get; set; }

            /// <summary>
            /// A non-Period becomes null through the cast and compares unequal.
            /// </summary>
            public override bool Equals(object obj) => Equals(obj as Period);

            public bool Equals(Period other)
            {
                if (other == null)
                {
                    return false;
                }

                // Strings compare by ordinal value, so a CustomPeriodType that differs only in
                // letter case counts as a different period. A reversed period never equals the
                // same span unreversed.
                return CustomEnd == other.CustomEnd && CustomPeriodType == other.CustomPeriodType && CustomStart == other.CustomStart
                    && EndDay == other.EndDay && EndMonth == other.EndMonth && EndYear == other.EndYear && IsReversed == other.IsReversed
                    && StartDay == other.StartDay && StartMonth == other.StartMonth && StartYear == other.StartYear && Type == other.Type;
            }

            /// <summary>
            /// Hashes exactly the fields Equals compares, which keeps the two consistent: equal
            /// periods always produce the same hash.
            /// </summary>
            public override int GetHashCode()
            {
                var hashCode = new HashCode();
                hashCode.Add(CustomEnd);
                hashCode.Add(CustomPeriodType);
                hashCode.Add(CustomStart);
                hashCode.Add(EndDay);
                hashCode.Add(EndMonth);
                hashCode.Add(EndYear);
                hashCode.Add(IsReversed);
                hashCode.Add(StartDay);
                hashCode.Add(StartMonth);
                hashCode.Add(StartYear);
                hashCode.Add(Type);
                return hashCode.ToHashCode();
            }
        }
    }
}
