namespace Dorlavex.QueryModels
{
    /// <summary>
    /// Visits the named parts of a query (QueryXml.Accept walks the whole tree), for example to
    /// collect or rename dimension, measure, stream and period names.
    /// </summary>
    public interface IQueryXmlVisitor
    {
        void VisitCriteria(QueryXml.Criteria criteria);

        void VisitDataPoint(QueryXml.DataPoint dataPoint);

        void VisitLevel(QueryXml.Level level);

        void VisitMatrix(QueryXml.MatrixXml matrixXml);

        void VisitMeasure(QueryXml.Measure measure);

        void VisitProperty(QueryXml.Property property, string parentEntityDimensionName = null);

        void VisitPropertyList(QueryXml.PropertyList propertyList);

        void VisitStream(QueryXml.Stream stream);

        void VisitView(QueryXml.ViewXml viewXml);
    }
}
