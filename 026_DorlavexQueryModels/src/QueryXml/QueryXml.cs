using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Dorlavex.QueryModels
{
    /// <summary>
    /// A saved query: the view settings, custom columns, selections, chart, matrix and favourite
    /// details. It is stored as XML through XmlSerializer (root element "Query") and passed to the
    /// browser as JSON; the nested classes are the parts of that document.
    /// </summary>
    [XmlRoot(ElementName = "Query")]
    public partial class QueryXml
    {
        public QueryXml()
        {
            // Every part except Matrix, ConditionalFormatting and Fave starts empty rather than
            // null, so callers can add to it without a null check.
            View = new ViewXml();
            Columns = new List<Column>();
            Selections = new SelectionsList();
            LockSelections = new SelectionsList();
            Chart = new ChartXml();
            UI = new UIXml();
            Options = new QueryOptions();
        }

        public ViewXml View { get; set; }

        [XmlArray(ElementName = "Columns")]
        [XmlArrayItem(ElementName = "Column")]
        public List<Column> Columns { get; set; }

        [XmlArray(ElementName = "Selections")]
        [XmlArrayItem(ElementName = "Criteria")]
        public SelectionsList Selections { get; set; }

        [XmlArray(ElementName = "LockSelections")]
        [XmlArrayItem(ElementName = "Criteria")]
        public SelectionsList LockSelections { get; set; }

        public ChartXml Chart { get; set; }

        public MatrixXml Matrix { get; set; }

        public UIXml UI { get; set; }

        public ConditionalFormatting ConditionalFormatting { get; set; }

        public FaveXml Fave { get; set; }

        /// <summary>
        /// Settings for one run of the query, never written to or read from the XML.
        /// </summary>
        [XmlIgnore]
        public QueryOptions Options { get; set; }

        public bool ShouldSerializeColumns() => Columns != null && Columns.Count > 0;

        public bool ShouldSerializeLockSelections() => LockSelections != null && LockSelections.Count > 0;

        public bool ShouldSerializeSelections() => Selections != null && Selections.Count > 0;

        public static QueryXml FromXml(string xml) => xml.FromXmlString<QueryXml>();

        /// <summary>
        /// Null, empty or whitespace input yields null, as FromXml does.
        /// </summary>
        public static QueryXml FromJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<QueryXml>(json);
        }

        /// <summary>
        /// With stripColumnLabel the custom columns are written without their headers; the query
        /// itself is left unchanged.
        /// </summary>
        public string ToJsonString(bool stripColumnLabel = true)
        {
            if (!stripColumnLabel || Columns == null || Columns.Count == 0)
            {
                return JsonConvert.SerializeObject(this);
            }

            var copy = Clone();
            copy.Columns.ForEach(column => column.Header = null);
            return JsonConvert.SerializeObject(copy);
        }

        public override string ToString()
        {
            return ToString(true);
        }

        public string ToString(bool isIndented)
        {
            return this.ToXmlString(isIndented);
        }

        /// <summary>
        /// A deep copy made through the XML, so run-only Options are not copied.
        /// </summary>
        public QueryXml Clone() => FromXml(ToString(false));

        /// <summary>
        /// A key for the query as run on one database by one user: the same query run as different
        /// users gives different keys.
        /// </summary>
        public string MD5(int databaseID, string runAsUsername)
        {
            return (ToString(false) + "|" + databaseID + "|" + runAsUsername).CalculateMd5();
        }

        public void Accept(IQueryXmlVisitor visitor)
        {
            View?.Accept(visitor);

            if (Columns != null)
            {
                foreach (var column in Columns)
                {
                    column.Accept(visitor);
                }
            }

            Selections?.Accept(visitor);
            LockSelections?.Accept(visitor);
            Matrix?.Accept(visitor);
        }

        /// <summary>
        /// Renames dimensions, measures, streams, defined periods and properties in place.
        /// </summary>
        public void ApplyMappings(Mapping.DatabaseMapping databaseMapping)
        {
            Accept(new ApplyMappingVisitor(databaseMapping));
        }

        /// <summary>
        /// Records every name the query uses in the mapping lists.
        /// </summary>
        public void PopulateMappings(Mapping.DatabaseMapping databaseMapping)
        {
            Accept(new PopulateMappingVisitor(databaseMapping));
        }

        public void ApplyEntitySelection(string dimension, List<string> entities)
        {
            Selections = ApplyEntitySelection(Selections, dimension, entities);
        }

        public void ApplyEntityLockSelection(string dimension, List<string> entities)
        {
            LockSelections = ApplyEntitySelection(LockSelections, dimension, entities);
        }

        /// <summary>
        /// Any earlier selection on the dimension is replaced; an empty entity list leaves the
        /// dimension unselected.
        /// </summary>
        private static SelectionsList ApplyEntitySelection(SelectionsList selections, string dimension, List<string> entities)
        {
            selections = selections ?? new SelectionsList();
            selections.RemoveAll(s => s.Dimension == dimension);

            if (entities.Count > 0)
            {
                selections.Add(QueryXmlSelectionsHelper.CreateEntitySelection(dimension, entities));
            }

            return selections;
        }

        /// <summary>
        /// Adds the property to the dimension's property list, creating the list when there is
        /// none; a property already listed is not added again.
        /// </summary>
        public void AddProperty(string dimension, string propertyName)
        {
            var propertyList = View.PropertyLists.FirstOrDefault(p => p.Dimension == dimension);
            if (propertyList == null)
            {
                propertyList = new PropertyList(dimension);
                View.PropertyLists.Add(propertyList);
            }

            if (propertyList.Properties.All(p => p.Name != propertyName))
            {
                propertyList.Properties.Add(new Property(propertyName) { Code = propertyName == "Code" });
            }
        }

        public bool HasProperty(string dimension, string propertyName) => Properties(dimension).Contains(propertyName);

        /// <summary>
        /// The names of the properties shown for the dimension, in order; empty when the dimension
        /// has no property list.
        /// </summary>
        public List<string> Properties(string dimension)
        {
            return View.PropertyLists
                .Where(p => p.Dimension == dimension)
                .SelectMany(p => p.Properties)
                .Select(p => p.Name)
                .ToList();
        }

        /// <summary>
        /// Shows the dimension with these properties, in this order (a "Code" property is marked as
        /// the code): the dimension's property list is replaced, or created when there is none.
        /// </summary>
        public void Properties(string dimension, IEnumerable<string> propertyNames)
        {
            var propertyList = View.PropertyLists.FirstOrDefault(p => p.Dimension == dimension);
            if (propertyList == null)
            {
                propertyList = new PropertyList(dimension);
                View.PropertyLists.Add(propertyList);
            }

            propertyList.Properties = propertyNames.Select(name => new Property(name) { Code = name == "Code" }).ToList();
        }

        public bool HasLevels() => View.Levels.Count > 0;

        public bool HasMatrix() => Matrix != null && Matrix.CriteriaList.Count > 0;

        public bool HasCountMeasures()
        {
            if (View.CountMeasures != null && View.CountMeasures.Count > 0)
            {
                return true;
            }

            return Columns != null && Columns.Any(c => c.DataPoints().Any(dp => dp.CountMeasure != null));
        }

        public bool HasUserFinanceLevels() => IsFinance() && HasLevels();

        public bool IsFinance() => View.IsFinance();

        public bool IsProfitAndLoss() => View.IsProfitAndLoss();

        public bool IsBalanceSheet() => View.Mode == "FinanceBalanceSheet";

        public bool IsCashFlow() => View.Mode == "FinanceCashFlow";

        public bool IsTrialBalance() => View.Mode == "FinanceTrialBalance";

        /// <summary>
        /// The statements whose layout a user can change: profit and loss, balance sheet and cash
        /// flow. A trial balance is not one of them.
        /// </summary>
        public bool IsCustomisableStatement() => IsProfitAndLoss() || IsBalanceSheet() || IsCashFlow();

        /// <summary>
        /// A finance view whose statement has its own columns.
        /// </summary>
        public bool IsFinanceCustom() => IsFinance() && View.FinancialStatement?.Columns != null && View.FinancialStatement.Columns.Count > 0;

        public bool IsCompany() => View.Mode != null && View.Mode.StartsWith("Company", StringComparison.Ordinal);

        public bool IsTransaction() => View.Mode == "Transaction";

        public bool IsQuanta() => View.Mode == "Quanta";

        /// <summary>
        /// Nested summary levels outside finance views, whose levels come from the statement.
        /// </summary>
        public bool IsNesting() => !IsFinance() && HasLevels();

        /// <summary>
        /// Fills in the defined period names from their IDs in the view, columns and selections.
        /// </summary>
        public void PopulateDefinedPeriodNames(Func<int, string> getDefinedPeriodNameByID)
        {
            View.PopulateDefinedPeriodNames(getDefinedPeriodNameByID);

            if (Columns != null)
            {
                foreach (var column in Columns)
                {
                    foreach (var dataPoint in column.DataPoints())
                    {
                        dataPoint.PopulateDefinedPeriodNames(getDefinedPeriodNameByID);
                    }
                }
            }

            Selections?.PopulateDefinedPeriodNames(getDefinedPeriodNameByID);
            LockSelections?.PopulateDefinedPeriodNames(getDefinedPeriodNameByID);
        }
    }
}
