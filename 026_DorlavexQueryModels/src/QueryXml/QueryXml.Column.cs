/*
 * Models a custom query column as XmlSerializer reads and writes it. DataPoints gathers whichever
 * of the column's data points are set, and Accept passes each to a visitor, which in turn reaches
 * that point's measure, stream and matrix criteria. Equality is judged on the serialized XML; a
 * tolerant mode compares round-tripped copies with the header cleared. The nullable
 * UseInShowNetZero goes through a plain bool proxy attribute, and ShouldSerialize methods keep
 * unset values and empty lists out of the XML.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    public partial class QueryXml
    {
        /// <summary>
        /// A custom column: a data point (with an optional variance data point or a list of
        /// points), an expression over other columns, or a property.
        /// </summary>
        public class Column
        {
            public Column()
            {
                // XmlSerializer builds columns through this constructor, so a column read from XML
                // without a CustomCalculatedTotal attribute keeps Static rather than the enum's
                // first value, None.
                CustomCalculatedTotal = ColumnTotalOption.Static;
            }

            [XmlAttribute]
            public string AppendTo { get; set; }

            [XmlAttribute]
            public string BudgetMappingName { get; set; }

            [XmlAttribute]
            public ColumnTotalOption CustomCalculatedTotal { get; set; }

            public DataPoint DataPointBase { get; set; }

            [XmlArray(ElementName = "DataPointList")]
            [XmlArrayItem(ElementName = "DataPoint")]
            public List<DataPoint> DataPointList { get; set; }

            public DataPoint DataPointVariance { get; set; }

            [XmlAttribute]
            public string Description { get; set; }

            [XmlAttribute]
            public string Expression { get; set; }

            public FormatXml Format { get; set; }

            [XmlAttribute]
            public string Group { get; set; }

            [XmlAttribute]
            public string Header { get; set; }

            [XmlAttribute]
            public bool IsCategory { get; set; }

            [XmlAttribute]
            public bool IsCurrentActual { get; set; }

            [XmlAttribute]
            public bool IsCurrentVarianceActual { get; set; }

            [XmlAttribute]
            public bool IsForecast { get; set; }

            [XmlAttribute]
            public bool IsPartial { get; set; }

            [XmlAttribute]
            public bool IsPreviousActual { get; set; }

            [XmlAttribute]
            public bool IsPriorPreviousActual { get; set; }

            [XmlAttribute]
            public bool IsStreamCurrentActual { get; set; }

            [XmlAttribute]
            public bool IsStreamVariance { get; set; }

            [XmlAttribute]
            public bool IsStreamVarianceActual { get; set; }

            [XmlAttribute]
            public string MomentName { get; set; }

            [XmlAttribute]
            public bool PercentageVariance { get; set; }

            [XmlAttribute]
            public int PeriodCount { get; set; }

            [XmlAttribute]
            public string PeriodName { get; set; }

            [XmlAttribute]
            public int PropertyID { get; set; }

            [XmlAttribute]
            public ColumnType Type { get; set; }

            /// <summary>
            /// Unset (null) leaves the choice to the view's ShowNetZero option; it is written only
            /// when set.
            /// </summary>
            [XmlIgnore]
            public bool? UseInShowNetZero { get; set; }

            /// <summary>
            /// An XML attribute cannot carry a nullable bool, so this proxy is what gets written
            /// and read. The getter's false for an unset value is never written, because the
            /// ShouldSerialize method below skips it.
            /// </summary>
            [XmlAttribute(AttributeName = "UseInShowNetZero")]
            public bool UseInShowNetZeroValue
            {
                get => UseInShowNetZero ?? false;
                set => UseInShowNetZero = value;
            }

            /// <summary>
            /// Writing only a set value keeps the round trip exact: an absent attribute is read
            /// back as null, not false.
            /// </summary>
            public bool ShouldSerializeUseInShowNetZeroValue() => UseInShowNetZero.HasValue;

            /// <summary>
            /// An empty list is left out, so it reads back as null. Nothing here creates the list,
            /// so callers must allow for null.
            /// </summary>
            public bool ShouldSerializeDataPointList() => DataPointList != null && DataPointList.Count > 0;

            /// <summary>
            /// The base, variance and listed data points that are present, in that order.
            /// </summary>
            public IEnumerable<DataPoint> DataPoints()
            {
                // Base comes first, then variance. For example, a column with a base point, no
                // variance and a two-item list yields three points: base, then the two listed
                // ones.
                var dataPoints = new List<DataPoint> { DataPointBase, DataPointVariance };
                if (DataPointList != null)
                {
                    dataPoints.AddRange(DataPointList);
                }

                // The points are copied into a new list when the method is called, so later
                // changes to DataPointList do not show in an enumeration already returned.
                return dataPoints.Where(dp => dp != null);
            }

            public void Accept(IQueryXmlVisitor visitor)
            {
                // The visit follows the order of DataPoints(), and null points are already
                // filtered out.
                foreach (var dataPoint in DataPoints())
                {
                    dataPoint.Accept(visitor);
                }
            }

            /// <summary>
            /// Any object that is not a Column becomes null through the cast, so the comparison
            /// returns false.
            /// </summary>
            public override bool Equals(object obj) => Equals(obj as Column, ComparisonTolerance.None);

            /// <summary>
            /// Compares the column as written to XML; IgnoreColumnAliases leaves the header out.
            /// </summary>
            public bool Equals(Column other, ComparisonTolerance tolerance)
            {
                if (other == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                if (!tolerance.HasFlag(ComparisonTolerance.IgnoreColumnAliases))
                {
                    // Any difference in an attribute or child element, including the header, makes
                    // the columns unequal.
                    return this.ToXmlString(false) == other.ToXmlString(false);
                }

                return WithoutHeader(this) == WithoutHeader(other);
            }

            private static string WithoutHeader(Column column)
            {
                // Deserializing the XML yields a separate object, so clearing its Header leaves
                // the caller's column untouched.
                var copy = column.ToXmlString(false).FromXmlString<Column>();
                copy.Header = null;
                return copy.ToXmlString(false);
            }

            /// <summary>
            /// Made from the column's own values only, and without the header, which a tolerant
            /// comparison ignores: XmlSerializer asks for hash codes while it writes, so hashing
            /// through the XML would never end.
            /// </summary>
            public override int GetHashCode() => System.HashCode.Combine(Type, Expression, Group, BudgetMappingName);
        }

        public enum ColumnType
        {
            DataPoint,
            Expression,
            Property
        }

        public class FormatXml
        {
            [XmlAttribute]
            public string CurrencySymbol { get; set; }

            [XmlAttribute]
            public int DecimalPlaces { get; set; }

            [XmlAttribute]
            public string FormatString { get; set; }

            [XmlAttribute]
            public bool Percentage { get; set; }

            [XmlAttribute]
            public int RoundingDigits { get; set; }

            [XmlAttribute]
            public int ScalingDigits { get; set; }

            [XmlAttribute]
            public bool ThousandSeparated { get; set; }

            [XmlAttribute]
            public bool Visible { get; set; }
        }
    }
}
