using static Dorlavex.QueryModels.QueryXml;
using System.Collections.Generic;

namespace Dorlavex.QueryModels
{
    /// <summary>
    /// Encapsulates a search for measure names referenced in a query.
    /// </summary>
    public class GetMeasureNamesVisitor : IQueryXmlVisitor
    {
        /// <summary>
        /// The set removes duplicate names and compares them by case. Results build up across
        /// visits and are never cleared.
        /// </summary>
        public HashSet<string> MeasureNames { get; } = new HashSet<string>();

        public void VisitCriteria(Criteria criteria) {
            // no action
        }

        public void VisitDataPoint(DataPoint dataPoint) {
            // no action
        }

        public void VisitLevel(Level level) {
            // no action
        }

        public void VisitMatrix(MatrixXml matrixXml) {
            // no action
        }

        /// <summary>
        /// Only measure nodes add names; a CountMeasure name is never added here.
        /// </summary>
        public void VisitMeasure(Measure measure) {
            MeasureNames.Add(measure.Name);
        }

        public void VisitProperty(Property property, string parentEntityDimensionName) {
            // no action
        }

        public void VisitPropertyList(PropertyList propertyList) {
            // no action
        }

        public void VisitStream(Stream stream) {
            // no action
        }

        public void VisitView(ViewXml viewXml) {
            // no action
        }
    }
}
