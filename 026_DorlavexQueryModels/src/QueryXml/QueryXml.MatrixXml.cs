using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    public partial class QueryXml
    {
        /// <summary>
        /// The matrix columns: one column group per criteria on the matrix dimension.
        /// </summary>
        public class MatrixXml
        {
            public MatrixXml()
            {
                CriteriaList = new List<Criteria>();
            }

            public MatrixXml(string dimension) : this()
            {
                Dimension = dimension;
            }

            [XmlElement(ElementName = "Criteria")]
            public List<Criteria> CriteriaList { get; set; }

            [XmlAttribute]
            public string Dimension { get; set; }

            public void Accept(IQueryXmlVisitor visitor)
            {
                visitor.VisitMatrix(this);

                foreach (var criteria in CriteriaList)
                {
                    criteria.Accept(visitor);
                }
            }
        }

        /// <summary>
        /// Display settings of the query's page.
        /// </summary>
        public class UIXml
        {
            public UIXml()
            {
                IsSparklinesColumns = new List<bool>();
            }

            [XmlArray(ElementName = "IsSparklinesColumns")]
            [XmlArrayItem(ElementName = "IsSparklines")]
            public List<bool> IsSparklinesColumns { get; set; }

            [XmlAttribute]
            public bool ShowPeriods { get; set; }

            public bool ShouldSerializeIsSparklinesColumns() => IsSparklinesColumns != null && IsSparklinesColumns.Count > 0;
        }

        /// <summary>
        /// The favourite the query was saved as.
        /// </summary>
        public class FaveXml
        {
            [XmlAttribute]
            public int ID { get; set; }

            [XmlAttribute]
            public string Name { get; set; }

            public string Notes { get; set; }
        }

        /// <summary>
        /// Settings for one run of the query.
        /// </summary>
        public class QueryOptions
        {
            /// <summary>
            /// Set when the query is run again after a failure, so the generated SQL takes hints.
            /// </summary>
            public bool RetryHints { get; set; }
        }
    }
}
