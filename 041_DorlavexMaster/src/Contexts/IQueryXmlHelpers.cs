using Dorlavex.QueryModels;

namespace Dorlavex.Master.Contexts
{
    public interface IQueryXmlHelpers
    {
        /// Will convert an XML string into a Dorlavex QueryXml object.
        QueryXml ConvertFromXmlString(string queryXml);

        /// Assumes we have a valid already persisted query and an incoming query, will analyse wether the two queries are the same.
        bool DoesIncomingQueryMatchOriginalQuery(QueryXml incomingQuery, QueryXml persistedQuery);

        /// <summary>
        /// Compares two queries query structures, including their filtering, and ignoring just the selected values of the axes/measures to make sure we
        /// would return the same query shape back.
        /// </summary>
        bool DoQueriesMatch(QueryXml q1, QueryXml q2, QueryXml.ComparisonTolerance tolerance);
    }
}
