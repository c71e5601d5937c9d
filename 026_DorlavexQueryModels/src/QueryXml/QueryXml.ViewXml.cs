/*
 * Holds the view part of a saved query as an object that XmlSerializer writes and reads. Scalar
 * settings become attributes of the view element; periods, the financial statement and sort
 * information become child elements; and lists become wrapped arrays. The constructor leaves every
 * list non-null so callers can add to them at once, and the ShouldSerialize methods drop empty
 * lists from the output. Accept walks the view and then its nested parts with a visitor.
 * PopulateDefinedPeriodNames fills in the period name from its ID through a lookup the caller
 * supplies.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.QueryModels
{
    public partial class QueryXml
    {
        /// <summary>
        /// How the query is laid out: its mode and kind, the dimension and its summary levels, the
        /// measures, streams and periods, and the display options.
        /// </summary>
        public class ViewXml
        {
            /// <summary>
            /// XmlSerializer runs this constructor before it reads the stored XML, so these values
            /// are the defaults for anything the XML leaves out. BasePeriod, StreamPeriod,
            /// VariancePeriod and SortInformation stay null, and they are written only once they
            /// are set.
            /// </summary>
            public ViewXml()
            {
                // The levels list is given the view that owns it.
                Levels = new LevelsList(this);
                Measures = new List<Measure>();
                CountMeasures = new List<CountMeasure>();
                PropertyLists = new List<PropertyList>();
                TransactionProperties = new List<Property>();
                VarianceStreams = new List<Stream>();
                BudgetMappings = new List<string>();
                Filters = new List<string>();
                FinancialStatement = new FinancialStatement();
                // This is the only setting that starts true: a stored view without a LimitRows
                // attribute reads back as limited, while every other bool reads back false.
                LimitRows = true;
            }

            [XmlAttribute]
            public bool AverageRow { get; set; }

            public Period BasePeriod { get; set; }

            [XmlArray(ElementName = "BudgetMappings")]
            [XmlArrayItem(ElementName = "BudgetMapping")]
            public List<string> BudgetMappings { get; set; }

            [XmlAttribute]
            public string Calendar { get; set; }

            [XmlAttribute]
            public bool ConcatenateProperties { get; set; }

            [XmlArray(ElementName = "CountMeasures")]
            [XmlArrayItem(ElementName = "CountMeasure")]
            public List<CountMeasure> CountMeasures { get; set; }

            [XmlAttribute]
            public string DefinedPeriod { get; set; }

            /// <summary>
            /// Zero means no defined period; PopulateDefinedPeriodNames skips the lookup in that
            /// case.
            /// </summary>
            [XmlAttribute]
            public int DefinedPeriodID { get; set; }

            [XmlAttribute]
            public string Dimension { get; set; }

            [XmlAttribute]
            public int DynamicRowLimit { get; set; }

            /// <summary>
            /// The activity filter, e.g. "SalesOnly".
            /// </summary>
            [XmlAttribute]
            public string Filter { get; set; }

            [XmlArray(ElementName = "Filters")]
            [XmlArrayItem(ElementName = "Filter")]
            public List<string> Filters { get; set; }

            public FinancialStatement FinancialStatement { get; set; }

            [XmlAttribute]
            public string Format { get; set; }

            [XmlAttribute]
            public bool FreezeCategoryColumns { get; set; }

            [XmlAttribute]
            public bool HideTotal { get; set; }

            [XmlAttribute]
            public bool IncludeLastPeriod { get; set; }

            [XmlAttribute]
            public bool IncludePercentageContribution { get; set; }

            [XmlAttribute]
            public bool IncludePercentageRevenue { get; set; }

            [XmlAttribute]
            public bool IncludePeriods { get; set; }

            [XmlAttribute]
            public bool IncludePrevious { get; set; }

            [XmlAttribute]
            public bool IncludePriorPrevious { get; set; }

            [XmlAttribute]
            public bool IncludeStream { get; set; }

            [XmlAttribute]
            public bool IncludeVariance { get; set; }

            [XmlAttribute]
            public string Kind { get; set; }

            /// <summary>
            /// The summary levels above the view's dimension, outermost first.
            /// </summary>
            [XmlArray(ElementName = "Levels")]
            [XmlArrayItem(ElementName = "Level")]
            public LevelsList Levels { get; set; }

            /// <summary>
            /// Defaults to true; exports of a whole result turn it off.
            /// </summary>
            [XmlAttribute]
            public bool LimitRows { get; set; }

            [XmlAttribute]
            public string MarketDimension { get; set; }

            [XmlAttribute]
            public string MatrixCaption { get; set; }

            [XmlAttribute]
            public bool MeasureAsRow { get; set; }

            [XmlArray(ElementName = "Measures")]
            [XmlArrayItem(ElementName = "Measure")]
            public List<Measure> Measures { get; set; }

            [XmlAttribute]
            public string Mode { get; set; }

            [XmlAttribute]
            public bool MonthToDate { get; set; }

            [XmlArray(ElementName = "Properties")]
            [XmlArrayItem(ElementName = "PropertyList")]
            public List<PropertyList> PropertyLists { get; set; }

            [XmlAttribute]
            public bool ShowNetZero { get; set; }

            /// <summary>
            /// Also the "show others" option: the rows beyond the limit summed into one.
            /// </summary>
            [XmlAttribute]
            public bool ShowPareto { get; set; }

            [XmlAttribute]
            public bool ShowSum { get; set; }

            [XmlAttribute]
            public int SortColumn { get; set; }

            [XmlAttribute]
            public bool SortDescending { get; set; }

            public SortInformation SortInformation { get; set; }

            [XmlAttribute]
            public string Stream { get; set; }

            public Period StreamPeriod { get; set; }

            [XmlAttribute]
            public bool Summary { get; set; }

            [XmlAttribute]
            public bool TotalAsAverage { get; set; }

            [XmlArray(ElementName = "TransactionProperties")]
            [XmlArrayItem(ElementName = "Property")]
            public List<Property> TransactionProperties { get; set; }

            [XmlAttribute]
            public bool UseDefaultPeriod { get; set; }

            [XmlAttribute]
            public bool UseSavedPeriod { get; set; }

            public Period VariancePeriod { get; set; }

            [XmlArray(ElementName = "VarianceStreams")]
            [XmlArrayItem(ElementName = "Stream")]
            public List<Stream> VarianceStreams { get; set; }

            [XmlAttribute]
            public bool VarianceWithColumns { get; set; }

            /// <summary>
            /// XmlSerializer, and Json.NET which QueryXml uses for JSON, call a method named
            /// ShouldSerialize plus the property name and skip the property when it returns false,
            /// so a null or empty list leaves no element. Measures, PropertyLists and Levels have
            /// no such method and are written even when empty.
            /// </summary>
            public bool ShouldSerializeBudgetMappings() => BudgetMappings != null && BudgetMappings.Count > 0;

            public bool ShouldSerializeCountMeasures() => CountMeasures != null && CountMeasures.Count > 0;

            public bool ShouldSerializeFilters() => Filters != null && Filters.Count > 0;

            public bool ShouldSerializeTransactionProperties() => TransactionProperties != null && TransactionProperties.Count > 0;

            public bool ShouldSerializeVarianceStreams() => VarianceStreams != null && VarianceStreams.Count > 0;

            /// <summary>
            /// The finance modes: FinancePAndL, FinanceBalanceSheet, FinanceCashFlow and
            /// FinanceTrialBalance.
            /// </summary>
            public bool IsFinance() => Mode != null && Mode.StartsWith("Finance", StringComparison.Ordinal);

            /// <summary>
            /// This is an exact, case-sensitive match on one mode, unlike IsFinance, which accepts
            /// any mode starting with "Finance".
            /// </summary>
            public bool IsProfitAndLoss() => Mode == "FinancePAndL";

            /// <summary>
            /// The summary levels plus the level of the view's own dimension.
            /// </summary>
            public int GetTotalLevelCount() => Levels.Count + 1;

            /// <summary>
            /// The caller's lookup runs only for a non-zero ID, and its result overwrites
            /// DefinedPeriod; with ID 0 the stored name is kept as it is. For example,
            /// DefinedPeriodID 7 sets DefinedPeriod to whatever getDefinedPeriodNameByID(7)
            /// returns, null included.
            /// </summary>
            public void PopulateDefinedPeriodNames(Func<int, string> getDefinedPeriodNameByID)
            {
                if (DefinedPeriodID != 0)
                {
                    DefinedPeriod = getDefinedPeriodNameByID(DefinedPeriodID);
                }
            }

            /// <summary>
            /// Visits the view, then its levels, measures, property lists, transaction properties
            /// and variance streams.
            /// </summary>
            public void Accept(IQueryXmlVisitor visitor)
            {
                // The view itself is visited before any of its parts, so a visitor sees the mode
                // and dimension before it meets the levels and measures.
                visitor.VisitView(this);

                // Each part is null-checked because the setters are public and a caller can set a
                // list to null.
                Levels?.Accept(visitor);

                if (Measures != null)
                {
                    foreach (var measure in Measures)
                    {
                        measure.Accept(visitor);
                    }
                }

                if (PropertyLists != null)
                {
                    foreach (var propertyList in PropertyLists)
                    {
                        propertyList.Accept(visitor);
                    }
                }

                if (TransactionProperties != null)
                {
                    foreach (var property in TransactionProperties)
                    {
                        // Transaction properties sit directly on the view, not in a PropertyList,
                        // and are visited with null as the second argument.
                        property.Accept(visitor, null);
                    }
                }

                // CountMeasures, BudgetMappings, Filters, the periods, FinancialStatement and
                // SortInformation are not visited here, so a visitor reaches them only through
                // VisitView.
                if (VarianceStreams != null)
                {
                    foreach (var stream in VarianceStreams)
                    {
                        stream.Accept(visitor);
                    }
                }
            }
        }
    }
}
