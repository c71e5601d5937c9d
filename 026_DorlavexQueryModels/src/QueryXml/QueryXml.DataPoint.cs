/*
 * Models a data point, meaning one measure on a stream over a period, along with its moments,
 * measure and stream, all read and written by XmlSerializer. A visitor walk goes from the data
 * point into its measure, its stream and its matrix criteria, so it can reach nested criteria and
 * their own data points. PopulateDefinedPeriodNames fills the defined period's name from its ID
 * through a lookup the caller supplies.
 */
using System;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    public partial class QueryXml
    {
        /// <summary>
        /// One value of a measure (or count measure) on a stream over a period, given by moments,
        /// a defined period or the default period.
        /// </summary>
        public class DataPoint
        {
            [XmlAttribute]
            public string Calendar { get; set; }

            public CountMeasure CountMeasure { get; set; }

            [XmlAttribute]
            public bool DefaultPeriod { get; set; }

            [XmlAttribute]
            public int DefaultType { get; set; }

            [XmlAttribute]
            public string DefinedPeriod { get; set; }

            [XmlAttribute]
            public int DefinedPeriodID { get; set; }

            [XmlAttribute]
            public string Dimension { get; set; }

            [XmlAttribute]
            public bool IncludeInGlobalPeriod { get; set; }

            [XmlAttribute]
            public bool IsDailyAverage { get; set; }

            [XmlAttribute]
            public string Kind { get; set; }

            /// <summary>
            /// A nested criteria. Accept walks into it, and through it into any data points it
            /// holds.
            /// </summary>
            public Criteria MatrixCriteria { get; set; }

            public Measure Measure { get; set; }

            public Moment MomentEnd { get; set; }

            public Moment MomentStart { get; set; }

            [XmlAttribute]
            public string PeriodType { get; set; }

            [XmlAttribute]
            public string Property { get; set; }

            public Stream Stream { get; set; }

            /// <summary>
            /// An ID of 0 means there is no defined period, so the name is left as it is. For
            /// example, with ID 7 the name is replaced by whatever the lookup returns for 7, even
            /// null.
            /// </summary>
            public void PopulateDefinedPeriodNames(Func<int, string> getDefinedPeriodNameByID)
            {
                if (DefinedPeriodID != 0)
                {
                    DefinedPeriod = getDefinedPeriodNameByID(DefinedPeriodID);
                }
            }

            /// <summary>
            /// The data point is visited before its children, so a visitor sees the point first and
            /// then its measure, stream and matrix criteria, in that order.
            /// </summary>
            public void Accept(IQueryXmlVisitor visitor)
            {
                visitor.VisitDataPoint(this);

                Measure?.Accept(visitor);
                Stream?.Accept(visitor);
                MatrixCriteria?.Accept(visitor);
            }
        }

        /// <summary>
        /// A day, or an offset of periods of a period type from the query's moment when IsOffset
        /// is set.
        /// </summary>
        public class Moment
        {
            public Moment()
            {
            }

            /// <summary>
            /// Builds a fixed day. IsOffset stays false and the offset fields stay 0.
            /// </summary>
            public Moment(int year, int month, int day)
            {
                Year = year;
                Month = month;
                Day = day;
            }

            [XmlAttribute]
            public int Day { get; set; }

            [XmlAttribute]
            public bool IsOffset { get; set; }

            [XmlAttribute]
            public int Month { get; set; }

            /// <summary>
            /// Used together with OffsetPeriodTypeID and OffsetType only when IsOffset is set. A
            /// Moment left with Year, Month and Day at 0 makes ToDateTime throw
            /// ArgumentOutOfRangeException.
            /// </summary>
            [XmlAttribute]
            public int Offset { get; set; }

            [XmlAttribute]
            public int OffsetPeriodTypeID { get; set; }

            [XmlAttribute]
            public string OffsetType { get; set; }

            [XmlAttribute]
            public int Year { get; set; }

            /// <summary>
            /// The day itself; an offset moment has no day of its own and must be resolved first.
            /// </summary>
            public DateTime ToDateTime() => new DateTime(Year, Month, Day);
        }

        public class Measure
        {
            /// <summary>
            /// XmlSerializer needs a parameterless constructor to read a Measure; the same holds
            /// for Moment and Stream.
            /// </summary>
            public Measure()
            {
            }

            public Measure(string name)
            {
                Name = name;
            }

            [XmlAttribute]
            public string Name { get; set; }

            public void Accept(IQueryXmlVisitor visitor)
            {
                visitor.VisitMeasure(this);
            }
        }

        public class Stream
        {
            public Stream()
            {
            }

            public Stream(string name)
            {
                Name = name;
            }

            [XmlAttribute]
            public string Name { get; set; }

            public void Accept(IQueryXmlVisitor visitor)
            {
                visitor.VisitStream(this);
            }
        }
    }
}
